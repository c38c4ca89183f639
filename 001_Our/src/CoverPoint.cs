using UnityEngine;

namespace Our
{
	/// <summary>
	/// A place beside a cover where one soldier takes cover; its right axis points where the soldier
	/// faces. The cover's point faces one team's direction.
	/// </summary>
	public class CoverPoint : MonoBehaviour
	{
		private const string TAG = "CoverPoint: ";

		public Soldier Occupier { get; set; }

		public Cover Cover
		{
			get { return GetComponentInParent<Cover>(); }
		}

		/// <summary>
		/// The team whose soldiers take cover here.
		/// </summary>
		public Team Team
		{
			get
			{
				Cover cover = Cover;
				if (cover != null && cover.IsFriendlyCoverPoint(this))
				{
					return Team.Friendly;
				}
				if (cover != null && cover.IsEnemyCoverPoint(this))
				{
					return Team.Enemy;
				}
				return Team.Neutral;
			}
		}

		/// <summary>
		/// The grid cell under the point, or null outside the grid.
		/// </summary>
		public GridCell CurrentCell
		{
			get
			{
				Grid grid = Grid.GetActiveGrid();
				if (grid == null || grid.IsOutOfBounds(transform.position))
				{
					return null;
				}
				return grid.GetClosestCell(transform.position);
			}
		}

		public bool IsOccupied()
		{
			return Occupier != null;
		}
	}
}
