/*
 * Keeps a trap on the active grid and fires OnSoldierEntered once for each friendly, living
 * soldier that newly stands on its footprint. Awake loads the data handler, and Start, Update and
 * the grid-size methods all read from it, so Awake must run first. Start snaps the trap to cells
 * and registers it, and destroying the trap unregisters it. Each frame, Update compares the
 * soldiers on the footprint with the last frame's list; subclasses override OnSoldierEntered to
 * change what a new arrival does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A defender's trap on the combat grid, hidden under the cells it covers: the player's soldiers
	/// walk onto it, and it hurts each soldier that steps on it by its damage.
	/// </summary>
	public class TrapBase : GridPlaceableObject
	{
		private const string TAG = "TrapBase: ";

		[GameDataBinder(typeof(TrapDataHandlerBase)), SerializeField]
		protected string _TrapDataID;

		[SerializeField]
		protected int _Level = TrapDataHandlerBase._MinTrapLevel;

		private TrapDataHandlerBase _CachedDataHandler;
		private TrapDataHandlerBase.TrapProperties _CachedTrapProperties;
		/// <summary>
		/// The soldiers seen on the footprint last frame; a soldier who leaves and comes back
		/// counts as entering again.
		/// </summary>
		private readonly List<Soldier> _SoldiersOnTrap = new List<Soldier>();

		#region Properties
		public TrapDataHandlerBase CachedDataHandler { get { return _CachedDataHandler; } }

		public TrapDataHandlerBase.TrapProperties CachedTrapProperties { get { return _CachedTrapProperties; } }
		#endregion

		#region Init/Destroy
		protected override void Awake()
		{
			base.Awake();

			// Fetched before SetLevel, which reads its properties from this handler.
			_CachedDataHandler = GameData.Get().GetDataHandler<TrapDataHandlerBase>(_TrapDataID);
			SetLevel(_Level);
		}

		protected override void Start()
		{
			base.Start();

			Grid grid = Grid.GetActiveGrid();
			// Snapped first, so that the placement check, the add and the later removal all use
			// the same position.
			transform.position = grid.SnapToCells(transform.position, GetGridSizeX(), GetGridSizeY());

			if (grid.CheckPlacement(this, transform.position, GetGridSizeX(), GetGridSizeY()))
			{
				grid.AddOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());
			}
			else
			{
				Debug.LogError(TAG + "Cannot place " + name + " on the grid, the cells are taken!");
			}
		}

		void OnDestroy()
		{
			RemoveFromGrid();
		}
		#endregion

		void Update()
		{
			List<GridCell> cells = Grid.GetActiveGrid().GetFootprint(transform.position, GetGridSizeX(), GetGridSizeY());
			if (cells == null)
			{
				return;
			}

			var soldiersNow = new List<Soldier>();
			// A soldier standing on two cells of the footprint is listed twice here; the Contains
			// check below still adds them and calls OnSoldierEntered only once.
			cells.ForEach(c => soldiersNow.AddRange(c.SoldierLayer.Occupiers));
			soldiersNow.RemoveAll(s => s == null || s.Team != Team.Friendly || s.IsDead());

			// Drops soldiers who have left, died or gone null, so they can trigger again later.
			_SoldiersOnTrap.RemoveAll(s => !soldiersNow.Contains(s));
			foreach (Soldier soldier in soldiersNow)
			{
				if (!_SoldiersOnTrap.Contains(soldier))
				{
					_SoldiersOnTrap.Add(soldier);
					OnSoldierEntered(soldier);
				}
			}
		}

		#region Functions
		/// <summary>
		/// The trap's level in this combat, which its properties come from.
		/// </summary>
		public void SetLevel(int level)
		{
			_Level = level;
			_CachedTrapProperties = _CachedDataHandler.GetTrapProperties(level);
		}

		protected virtual void OnSoldierEntered(Soldier soldier)
		{
			// Damage of zero or less does nothing.
			if (_CachedTrapProperties._Damage > 0)
			{
				soldier.ActionCentral.DoAction(new DamageAction(this, soldier, _CachedTrapProperties._Damage));
			}
		}

		public void DestroyTrapImmediate()
		{
			RemoveFromGrid();
			DestroyImmediate(gameObject);
		}

		protected void RemoveFromGrid()
		{
			Grid grid = Grid.GetActiveGrid();
			if (grid != null)
			{
				grid.RemoveOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());
			}
		}
		#endregion

		#region GridPlaceableObject
		public override bool CheckPlacement(GridCell cell)
		{
			return cell.CheckPlacement(this);
		}

		public override bool IsGridObstacle()
		{
			return false;
		}

		public override bool IsGridCollision()
		{
			return false;
		}

		public override int GetGridSizeX()
		{
			return _CachedDataHandler._GridSizeX;
		}

		public override int GetGridSizeY()
		{
			return _CachedDataHandler._GridSizeY;
		}
		#endregion
	}
}
