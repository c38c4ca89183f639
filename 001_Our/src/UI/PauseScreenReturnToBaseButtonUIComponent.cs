using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
	/// <summary>
	/// This script is atatched to the return to base button in the pause game screen
	/// </summary>
	public class PauseScreenReturnToBaseButtonUIComponent : MonoBehaviour, IPointerClickHandler
	{
		private const string TAG = "PauseScreenReturnToBaseButtonUIComponent: ";

		#region Init
		#endregion // Init

		#region Interface Implementation

		/// <summary>
		/// Virtual so subclasses can replace what leaving the mission from the pause screen does.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData data)
		{
			MissionController.Get().LeaveMission();
		}
		#endregion // Interface Implementation
	}
}
