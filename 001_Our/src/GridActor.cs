using UnityEngine;

namespace Our
{
	/// <summary>
	/// An obstacle on the combat grid: while enabled it is registered with the ObstacleManager and
	/// takes the obstacle layer of the cell it stands on, so nothing else can be placed on that cell.
	/// </summary>
	public class GridActor : MonoBehaviour
	{
		private GridCell _Cell;

		#region Init/Destroy
		void OnEnable()
		{
			_Cell = Grid.GetActiveGrid().GetClosestCell(transform.position);
			_Cell.ObstacleLayer.AddOccupier(this);
			ObstacleManager.Get().Register(this);
		}

		void OnDisable()
		{
			_Cell.ObstacleLayer.RemoveOccupier(this);
			ObstacleManager.Get().Unregister(this);
		}
		#endregion
	}
}
