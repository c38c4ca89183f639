/*
 * Holds the state of one grid square, which Grid creates for each index at Awake: an occupier list
 * per kind of object and a list of actors that disable it. Grid and GridUtils write to the layers
 * through the layer properties. They then ask every cell of a footprint through CheckPlacement,
 * which needs the cell enabled and every consulted layer to accept the object, stopping at the
 * first refusal. Other queries read the same layers: emptiness, what takes damage, and whether a
 * cover point lies on the cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// One cell of the combat grid, with a layer per kind of occupier. Soldiers may walk onto traps;
	/// everything else needs every layer of the cell free, and no actor disabling it.
	/// </summary>
	public class GridCell
	{
		private const string TAG = "GridCell: ";

		/// <summary>
		/// Used only to turn the fixed indices into a world position; the indices never change
		/// after construction.
		/// </summary>
		private readonly Grid _Grid;
		private readonly int _CellIndexX;
		private readonly int _CellIndexY;
		/// <summary>
		/// Disable keeps this free of duplicates, so an actor that disables the cell twice releases
		/// it with a single Enable. The cell stays disabled while any other actor is still listed.
		/// </summary>
		private readonly List<GridPlaceableObject> _DisablingActors = new List<GridPlaceableObject>();

		private readonly GridCellLayerBase<Soldier> _SoldierLayer = new GridCellLayerBase<Soldier>();
		private readonly GridCellLayerBase<Cover> _CoverLayer = new GridCellLayerBase<Cover>();
		private readonly GridCellLayerBase<TurretBase> _TurretLayer = new GridCellLayerBase<TurretBase>();
		private readonly GridCellLayerBase<PowerGeneratorBase> _PowerSupplyLayer = new GridCellLayerBase<PowerGeneratorBase>();
		private readonly GridCellLayerBase<TrapBase> _TrapLayer = new GridCellLayerBase<TrapBase>();
		private readonly CellLayerStandard _StandardLayer = new CellLayerStandard();
		private readonly CellLayerObstacle _ObstacleLayer = new CellLayerObstacle();

		public GridCell(Grid grid, int cellIndexX, int cellIndexY)
		{
			_Grid = grid;
			_CellIndexX = cellIndexX;
			_CellIndexY = cellIndexY;
		}

		#region Properties
		public int CellIndexX { get { return _CellIndexX; } }
		public int CellIndexY { get { return _CellIndexY; } }

		public GridCellLayerBase<Soldier> SoldierLayer { get { return _SoldierLayer; } }
		public GridCellLayerBase<Cover> CoverLayer { get { return _CoverLayer; } }
		public GridCellLayerBase<TurretBase> TurretLayer { get { return _TurretLayer; } }
		public GridCellLayerBase<PowerGeneratorBase> PowerSupplyLayer { get { return _PowerSupplyLayer; } }
		public GridCellLayerBase<TrapBase> TrapLayer { get { return _TrapLayer; } }
		public CellLayerStandard StandardLayer { get { return _StandardLayer; } }
		public CellLayerObstacle ObstacleLayer { get { return _ObstacleLayer; } }

		public bool DisabledByActors { get { return _DisablingActors.Count > 0; } }
		#endregion

		#region Functions
		public Vector3 GetWorldPos()
		{
			// The centre of the cell: with 1 by 1 cells, cell (2, 3) lies at the grid's origin
			// plus (2.5, 0, 3.5).
			return _Grid.GetCellWorldPos(_CellIndexX, _CellIndexY);
		}

		public bool HasSoldier() { return !_SoldierLayer.IsEmpty(); }
		public bool HasCover() { return !_CoverLayer.IsEmpty(); }
		public bool HasTurret() { return !_TurretLayer.IsEmpty(); }
		public bool HasPowerSupply() { return !_PowerSupplyLayer.IsEmpty(); }

		/// <summary>
		/// Nothing but traps on the cell.
		/// </summary>
		public bool IsEmpty()
		{
			// Disabling actors are not considered, so a disabled cell with no occupiers still
			// counts as empty.
			return _StandardLayer.IsEmpty() && _ObstacleLayer.IsEmpty() && _SoldierLayer.IsEmpty()
				&& _CoverLayer.IsEmpty() && _TurretLayer.IsEmpty() && _PowerSupplyLayer.IsEmpty();
		}

		/// <summary>
		/// Whether a point of one of the scene's covers lies on this cell.
		/// </summary>
		public bool HasCoverPoint()
		{
			CoverManager coverManager = CoverManager.Get();
			if (coverManager == null)
			{
				return false;
			}

			// Scans every point of every registered cover and compares cells by reference, so the
			// cost grows with the number of covers and their points.
			foreach (Cover cover in coverManager.AllCovers)
			{
				foreach (CoverPoint point in cover.CoverPoints)
				{
					if (point.CurrentCell == this)
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Disable(GridPlaceableObject actor)
		{
			if (!_DisablingActors.Contains(actor))
			{
				_DisablingActors.Add(actor);
			}
		}

		public void Enable(GridPlaceableObject actor)
		{
			_DisablingActors.Remove(actor);
		}

		/// <summary>
		/// Free for a cover or a blocker: not disabled, and nothing but traps on it.
		/// </summary>
		public static bool DefaultCheckPlacement(GridCell cell)
		{
			// Unlike the CheckPlacement overloads, this uses IsEmpty rather than the layers'
			// checks, so an object already standing on the cell is refused by its own layer; a
			// null cell is refused as well.
			return cell != null && !cell.DisabledByActors
				&& cell._StandardLayer.IsEmpty() && cell._ObstacleLayer.IsEmpty() && cell._SoldierLayer.IsEmpty()
				&& cell._CoverLayer.IsEmpty() && cell._TurretLayer.IsEmpty() && cell._PowerSupplyLayer.IsEmpty();
		}

		public bool CheckPlacement(Soldier soldier)
		{
			// Leaves out the trap layer, which is how a soldier can stand on a trap. The
			// GridCellLayerBase layers accept the soldier when it is already their only occupier,
			// so a soldier re-checking its own cell passes.
			return !DisabledByActors && _StandardLayer.CheckPlacement(soldier) && _ObstacleLayer.CheckPlacement(soldier)
				&& _SoldierLayer.CheckPlacement(soldier) && _CoverLayer.CheckPlacement(soldier)
				&& _TurretLayer.CheckPlacement(soldier) && _PowerSupplyLayer.CheckPlacement(soldier);
		}

		public bool CheckPlacement(StandardGridObject standard)
		{
			// The same chain with the trap layer added; since all checks must pass, their order
			// only decides which refusal ends the evaluation first.
			return !DisabledByActors && _StandardLayer.CheckPlacement(standard) && _ObstacleLayer.CheckPlacement(standard)
				&& _SoldierLayer.CheckPlacement(standard) && _CoverLayer.CheckPlacement(standard)
				&& _TurretLayer.CheckPlacement(standard) && _PowerSupplyLayer.CheckPlacement(standard) && _TrapLayer.CheckPlacement(standard);
		}

		public bool CheckPlacement(TurretBase turret)
		{
			return !DisabledByActors && _StandardLayer.CheckPlacement(turret) && _ObstacleLayer.CheckPlacement(turret)
				&& _SoldierLayer.CheckPlacement(turret) && _CoverLayer.CheckPlacement(turret)
				&& _TurretLayer.CheckPlacement(turret) && _PowerSupplyLayer.CheckPlacement(turret) && _TrapLayer.CheckPlacement(turret);
		}

		public bool CheckPlacement(PowerGeneratorBase supply)
		{
			return !DisabledByActors && _StandardLayer.CheckPlacement(supply) && _ObstacleLayer.CheckPlacement(supply)
				&& _SoldierLayer.CheckPlacement(supply) && _CoverLayer.CheckPlacement(supply)
				&& _TurretLayer.CheckPlacement(supply) && _PowerSupplyLayer.CheckPlacement(supply) && _TrapLayer.CheckPlacement(supply);
		}

		public bool CheckPlacement(TrapBase trap)
		{
			return !DisabledByActors && _StandardLayer.CheckPlacement(trap) && _ObstacleLayer.CheckPlacement(trap)
				&& _SoldierLayer.CheckPlacement(trap) && _CoverLayer.CheckPlacement(trap)
				&& _TurretLayer.CheckPlacement(trap) && _PowerSupplyLayer.CheckPlacement(trap) && _TrapLayer.CheckPlacement(trap);
		}

		public bool CheckPlacement(GridActor gridActor)
		{
			return !DisabledByActors && _StandardLayer.CheckPlacement(gridActor) && _ObstacleLayer.CheckPlacement(gridActor)
				&& _SoldierLayer.CheckPlacement(gridActor) && _CoverLayer.CheckPlacement(gridActor)
				&& _TurretLayer.CheckPlacement(gridActor) && _PowerSupplyLayer.CheckPlacement(gridActor) && _TrapLayer.CheckPlacement(gridActor);
		}

		/// <summary>
		/// What on this cell takes damage: soldiers, covers, turrets and power supplies.
		/// </summary>
		public List<MonoBehaviour> GetDamageReceivers()
		{
			// A new list on each call, in the order soldiers, covers, turrets, power supplies;
			// traps, standard objects and obstacles are left out.
			var result = new List<MonoBehaviour>();
			result.AddRange(_SoldierLayer.Occupiers);
			result.AddRange(_CoverLayer.Occupiers);
			result.AddRange(_TurretLayer.Occupiers);
			result.AddRange(_PowerSupplyLayer.Occupiers);
			return result;
		}
		#endregion
	}
}
