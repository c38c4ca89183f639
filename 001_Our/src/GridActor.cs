using UnityEngine;

namespace Our
{
	/// <summary>
	/// An obstacle on the combat grid: while enabled it is registered with the ObstacleManager and
	/// takes the obstacle layer of the cell it stands on, so nothing else can be placed on that cell.
	/// </summary>
	public class GridActor : MonoBehaviour
	{
		[GameDataBinder(typeof(ObstacleDataHandler)), SerializeField]
		protected string _ObstacleDataID;

		private GridCell _Cell;

		public ObstacleDataHandler CachedDataHandler { get; private set; }

		#region Init/Destroy
		void Awake()
		{
			CachedDataHandler = GameData.Get().GetDataHandler<ObstacleDataHandler>(_ObstacleDataID);
		}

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
