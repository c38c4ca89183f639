/*
 * A single instance, made on first call, relays the grid's cover and power-grid changes to
 * subscribers and keeps cover points' occupiers in step with soldiers' destinations.
 */
namespace Our
{
	/// <summary>
	/// The combat grid's events: covers added and removed, the power grid changed; and soldiers
	/// taking or leaving cover at a cover point.
	/// </summary>
	public class CombatSceneDelegates
	{
		private const string TAG = "CombatSceneDelegates: ";

		private static CombatSceneDelegates _Instance;

		public delegate void CoverDelegate(Cover cover);
		public delegate void PowerGridStateChangedDelegate();

		public event CoverDelegate GridOnCoverAdded;
		public event CoverDelegate GridOnCoverRemoved;
		public event PowerGridStateChangedDelegate GridOnPowerGridStateChanged;

		public static CombatSceneDelegates Get()
		{
			if (_Instance == null)
			{
				_Instance = new CombatSceneDelegates();
			}

			return _Instance;
		}

		public void CoverAdded(Cover cover)
		{
			// Raising with no subscriber does nothing; the other raise methods work the same way.
			if (GridOnCoverAdded != null)
			{
				GridOnCoverAdded(cover);
			}
		}

		public void CoverRemoved(Cover cover)
		{
			if (GridOnCoverRemoved != null)
			{
				GridOnCoverRemoved(cover);
			}
		}

		public void PowerGridStateChanged()
		{
			if (GridOnPowerGridStateChanged != null)
			{
				GridOnPowerGridStateChanged();
			}
		}

		public void SoldierOnEnterCover(Soldier soldier, Cover cover, CoverPoint coverPoint)
		{
			// A point that another soldier holds is left as it is, and the arriving soldier's
			// destination is not changed.
			if (coverPoint.IsOccupied() && coverPoint.Occupier != soldier)
			{
				return;
			}

			coverPoint.Occupier = soldier;
			soldier.DestinationCoverPoint = coverPoint;
		}

		public void SoldierOnLeaveCover(Soldier soldier, Cover cover, CoverPoint coverPoint)
		{
			// Each field is cleared only if it still points at this soldier or point, so a late
			// leave does not free a point another soldier took.
			if (coverPoint.Occupier == soldier)
			{
				coverPoint.Occupier = null;
			}

			if (soldier.DestinationCoverPoint == coverPoint)
			{
				soldier.DestinationCoverPoint = null;
			}
		}
	}
}
