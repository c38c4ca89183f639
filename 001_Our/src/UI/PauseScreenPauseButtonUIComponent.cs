using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


using Our.UI;

namespace Our.UI
{
	/// <summary>
	/// This script is atatched to pause button in the pause game screen
	/// </summary>
	public class PauseScreenPauseButtonUIComponent : GameplayScreenPauseButtonUIComponent
	{
		private const string TAG = "PauseScreenPauseButtonUIComponent: ";

		#region Component vars

		private bool _ScreenEnabled = false;

		#endregion // Component vars

		#region Init
		#endregion // Init

		#region UI Events

		/// <summary>
		/// Which way the click goes depends only on this component's flag, not on the pause
		/// screen's own state.
		/// </summary>
		public void OnClick()
		{
			if (_ScreenEnabled) {
				PauseScreen.Get().CloseScreen();
			} else {
				PauseScreen.Get().OpenScreen ();
			}
			_ScreenEnabled = !_ScreenEnabled;
		}
		#endregion // UI Events
	}
}
