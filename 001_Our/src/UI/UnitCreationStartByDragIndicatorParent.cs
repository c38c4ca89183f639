using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Where the icon of a unit dragged out of a unit list (to be healed or created) is shown while
	/// it is dragged.
	/// </summary>
	public class UnitCreationStartByDragIndicatorParent : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "UnitCreationStartByDragIndicatorParent: ";

		#endregion // Constants -> Private
	}
}
