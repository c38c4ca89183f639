using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
	/// <summary>
	/// This script is atatched to restart button in the pause game screen
	/// </summary>
	public class PauseScreenRestartButtonUIComponent : MonoBehaviour, IPointerClickHandler
	{
		private const string TAG = "PauseScreenRestartButtonUIComponent: ";

		#region Init
		#endregion // Init

		#region Interface Implementation

		public void OnPointerClick(PointerEventData data)
		{
			// The level restart goes through the App singleton, and this button does not close the
			// pause screen itself.
			App.Get().RestartLevel();
		}
		#endregion // Interface Implementation
	}
}
