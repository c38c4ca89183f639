using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The pause screen of a combat: while it is open, game time stands still.
	/// </summary>
	public class PauseScreen : BaseUnityUIScreen
	{
		private const string TAG = "PauseScreen: ";

		private static PauseScreen _Instance;

		public static PauseScreen Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();
			Time.timeScale = 0.0f;
		}

		protected override void OnBeginClosing()
		{
			base.OnBeginClosing();
			Time.timeScale = 1.0f;
		}

		/// <summary>
		/// Leaving the combat while paused ends the pause.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (IsOpenedOrOpening)
			{
				Time.timeScale = 1.0f;
			}
		}
	}
}
