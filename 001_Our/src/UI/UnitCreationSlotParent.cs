/*
 * Base class for screens that lay out unit creation slots under one parent transform. Subclasses
 * expose their slot indicators by index, and the public queries scan them linearly through
 * GetUnitIndicatorsCount and GetUnitIndicator.
 */
using UnityEngine;
using Our;

namespace Our.UI
{
    public abstract class UnitCreationSlotParent : ScreenComponentBase
    {
        private const string TAG = "UnitCreationSlotParent: ";
        
        protected Transform UnitSlotParent
        {
            get;
            private set;
        }

		[RequiredComponentIDAttribute(typeof(Transform), true)]
        [SerializeField]
        protected string _UnitCreationSlotParentComponentID = "unit_creation_slot_parent";
		
		/**
		 * Get unit indicator which is closest to the given world position.
		 */
		public IUnitCreationSlot FindClosestCreatedUnitIndicator(Vector3 worldPosition)
		{
			IUnitCreationSlot closestUnitIndicator = null;
			float closestUnitIndicatorSqrDistance = float.MaxValue; ///<Distance from worldPosition
			for (int i = 0; i < GetUnitIndicatorsCount(); i++)
			{
				IUnitCreationSlot unitIndicator = GetUnitIndicator(i);
				float currentSqrDistance = (unitIndicator.transform.position - worldPosition).sqrMagnitude;
				// Squared distances give the same ordering as real distances without a square
				// root. On a tie the earlier indicator is kept, and null is returned when there
				// are no indicators.
				if (currentSqrDistance < closestUnitIndicatorSqrDistance)
				{
					closestUnitIndicatorSqrDistance = currentSqrDistance;
					closestUnitIndicator = unitIndicator;
				}
			}
			return closestUnitIndicator;
		}
		
		/**
		 * Get IUnitCreationSlot used to represent slot with given index.
		 */
		public IUnitCreationSlot GetUnitIndicatorForSlot(int slotIndex)
		{
			IUnitCreationSlot result = null;
			// The loop stops at the first indicator whose SlotIndex matches; null means that no
			// indicator uses the slot.
			for (int i=0; result == null && i < GetUnitIndicatorsCount(); ++i)
			{
				IUnitCreationSlot indicator = GetUnitIndicator(i);
				if (indicator.SlotIndex == slotIndex)
				{
					result = indicator;
				}
			}
			return result;
		}
		
		/**
		 * Whether any unit indicator overlaps (checks boundaries) with given transform.
		 */
		public bool OverlapsWithUnitIndicators(RectTransform transform)
		{
            var corners = new Vector3[4];
			// The test uses the bounds of the whole slot parent rect, not the bounds of each
			// indicator. The corners array is reused as scratch space for both calculations.
			Bounds bounds = UnitSlotParent.GetRectTransform().CalculateBounds(corners);
			Bounds transformBounds = transform.CalculateBoundsRelativeToParent(UnitSlotParent, corners);
			// Rect bounds have no depth, so the z size is grown by 1. Bounds that differ in z by
			// up to 0.5 still count as intersecting.
			bounds.Expand(new Vector3(0, 0, 1));
			return bounds.Intersects(transformBounds);
		}

		protected void Awake()
        {
            // Resolves UnitSlotParent before base.Awake runs, and before any query reads it.
            UpdateComponentsWithID();
            base.Awake();
        }
		
		protected abstract int GetUnitIndicatorsCount();
		protected abstract IUnitCreationSlot GetUnitIndicator(int index);

		private void UpdateComponentsWithID()
		{
			UnitSlotParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitCreationSlotParentComponentID);
		}
    }
}
