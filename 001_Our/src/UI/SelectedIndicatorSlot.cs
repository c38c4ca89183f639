using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// A slot of the selected items' row of an item selection screen: the icon of the item put in
	/// it moves to its icon parent.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SelectedIndicatorSlot : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "SelectedIndicatorSlot: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(RectTransform), true)]
		[SerializeField]
		private string _UnitIconParentComponentID = "unit_icon_parent";

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public RectTransform UnitIconParent
		{
			get { return NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _UnitIconParentComponentID); }
		}

		#endregion // Properties -> Public
	}
}
