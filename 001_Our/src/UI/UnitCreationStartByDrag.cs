using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Starts creating a unit (healing a soldier, building a cover) by dragging the unit's icon onto
	/// one of the building's creation slots; the icon follows the pointer under the indicator
	/// parent while dragged.
	/// </summary>
	public class UnitCreationStartByDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		#region Constants -> Private

		private const string TAG = "UnitCreationStartByDrag: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private IUnitCreationDataHandler _UnitData;

		private UnitCreationStartByDragIndicatorParent _IndicatorParent;

		private RectTransform _DraggedIndicator;

		#endregion // Fields -> Private

		#region Methods -> Public

		public void Initialize(IUnitCreationDataHandler unitData, UnitCreationStartByDragIndicatorParent indicatorParent)
		{
			_UnitData = unitData;
			_IndicatorParent = indicatorParent;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (_UnitData == null || _IndicatorParent == null || !_UnitData.CanStartCreating()) {
				return;
			}

			GameObject indicator = new GameObject("dragged_unit", typeof(RectTransform));
			indicator.transform.SetParent(_IndicatorParent.transform, false);
			indicator.AddComponent<Image>().sprite = _UnitData.ProfileSprite;

			_DraggedIndicator = (RectTransform)indicator.transform;
			_DraggedIndicator.position = eventData.position;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_DraggedIndicator != null) {
				_DraggedIndicator.position = eventData.position;
			}
		}

		/// <summary>
		/// Dropped on a slot that can take the unit, the unit's creation starts in that slot.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			if (_DraggedIndicator == null) {
				return;
			}

			Destroy(_DraggedIndicator.gameObject);
			_DraggedIndicator = null;

			GameObject target = eventData.pointerCurrentRaycast.gameObject;
			IUnitCreationSlot slot = target != null ? target.GetComponentInParent<IUnitCreationSlot>() : null;

			if (slot != null && _UnitData.CanStartCreating(slot.SlotIndex)) {
				_UnitData.StartCreating(slot.SlotIndex);
			}
		}

		#endregion // Methods -> Public
	}
}
