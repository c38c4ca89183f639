/*
 * Shows the command points left out of the most the defense may spend, in a Text found by ID. When
 * the screen begins opening it subscribes to the CombatSceneController's change event and
 * refreshes at once, and it unsubscribes when closed or destroyed. The first instance to wake
 * becomes the static instance returned by Get.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Status bar of the defense editor: the command points the defense layout has left out of
	/// the most it may spend.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorStatusBarScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "DefenseEditorStatusBarScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _CommandPointsTextID = "CommandPointsText";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static DefenseEditorStatusBarScreen _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static DefenseEditorStatusBarScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			CombatSceneController controller = CombatSceneController.Get();
			if (controller != null) {
				// Removing before adding keeps a single subscription if opening runs again without
				// a close in between; removing a handler that is not attached does nothing.
				controller.OnCommandPointsChanged -= OnCommandPointsChanged;
				controller.OnCommandPointsChanged += OnCommandPointsChanged;
				// The first refresh is made here, so the text is right before any change is
				// reported.
				OnCommandPointsChanged(controller);
			}
		}

		protected override void OnClosed()
		{
			base.OnClosed();

			if (CombatSceneController.Get() != null) {
				CombatSceneController.Get().OnCommandPointsChanged -= OnCommandPointsChanged;
			}
		}

		#endregion // Methods -> Protected

		#region Methods -> Private

		/// <summary>
		/// Shows "left / most", e.g. "12 / 20".
		/// </summary>
		private void OnCommandPointsChanged(CombatSceneController controller)
		{
			// The cast drops any fraction of the current points, e.g. 12.7 left of 20 shows "12 /
			// 20".
			UnityGuiUtils.SetText(this, _CommandPointsTextID, (int)controller.CurrentCommandPoints + " / " + controller.MaximumCommandPoints);
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected override void Awake()
		{
			// The first instance wins; a duplicate logs an error and returns before base.Awake, so
			// the base setup is skipped for it.
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void OnDestroy()
		{
			// Unsubscribing here as well keeps the controller from holding the handler of a
			// destroyed screen.
			if (CombatSceneController.Get() != null) {
				CombatSceneController.Get().OnCommandPointsChanged -= OnCommandPointsChanged;
			}
		}

		#endregion // Unity Methods
	}
}
