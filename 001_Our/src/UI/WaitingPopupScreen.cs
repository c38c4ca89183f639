/*
 * A single popup that shows a message and counts down the seconds left. OpenScreen with a message
 * sets the text and the countdown, refreshes the timer text and opens the screen. While the popup
 * is opened or opening, Update subtracts unscaled frame time, refreshes the text, and closes the
 * screen once the time reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Popup asking the player to wait, with the seconds left; it closes by itself when the
	/// waiting time is over.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class WaitingPopupScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "WaitingPopupScreen: ";

		#endregion // Constants -> Private

		#region Static Fields -> Private

		/// <summary>
		/// Set by the first instance to wake; Get returns it.
		/// </summary>
		static WaitingPopupScreen _Instance = null;

		#endregion // Static Fields -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] string _MessageTextComponentID = "message_text";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] string _RemainingTimeTextComponentID = "remaining_time_text";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		float _RemainingTime = 0f;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static WaitingPopupScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		/// <param name="maxWaitTime">Seconds after which the popup closes by itself.</param>
		public void OpenScreen(string message, int maxWaitTime)
		{
			_ComponentsWithID.GetRegisteredComponent<Text>(_MessageTextComponentID).text = message;
			// Whole seconds become a float countdown, so frame deltas can be subtracted.
			_RemainingTime = maxWaitTime;
			UpdateRemainingTimeText();
			OpenScreen();
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected override void Awake()
		{
			// A second instance logs an error and skips base.Awake, so its own screen setup never
			// runs.
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected void Update()
		{
			if (!IsOpenedOrOpening) {
				return;
			}

			// Unscaled time keeps the countdown running while the time scale is zero.
			_RemainingTime -= Time.unscaledDeltaTime;
			UpdateRemainingTimeText();

			// A maxWaitTime of zero or less closes the popup on the first Update after it opens.
			if (_RemainingTime <= 0f) {
				CloseScreen();
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void UpdateRemainingTimeText()
		{
			// Rounds up and floors at zero: 2.3 s left shows 3, and -0.01 shows 0.
			_ComponentsWithID.GetRegisteredComponent<Text>(_RemainingTimeTextComponentID).text = UnityGuiUtils.GetFormattedTimeString(Mathf.CeilToInt(Mathf.Max(0f, _RemainingTime)));
		}

		#endregion // Methods -> Private
	}
}
