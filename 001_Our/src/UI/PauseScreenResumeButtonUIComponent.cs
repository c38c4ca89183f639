using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
	/// <summary>
	/// This script is atatched to resume button in the pause game screen
	/// </summary>
	public class PauseScreenResumeButtonUIComponent : MonoBehaviour, IPointerClickHandler
	{
		private const string TAG = "PauseScreenResumeButtonUIComponent: ";

		#region Init
		#endregion // Init

		public void OnPointerClick(PointerEventData data)
		{
			// Resuming only closes the pause screen through its singleton.
			PauseScreen.Get().CloseScreen();
		}
	}
}
