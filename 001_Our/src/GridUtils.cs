using System.Collections.Generic;
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Placement rules of the combat grid for the objects the player places, and grid distances.
	/// </summary>
	public static class GridUtils
	{
		private const string TAG = "GridUtils: ";

		/// <summary>
		/// A cover fits where every cell under it is free for it.
		/// </summary>
		public static bool CheckCoverPlacement(Cover cover, Vector3 position, bool visualize)
		{
			Grid grid = Grid.GetActiveGrid();
			List<GridCell> cells = grid != null ? grid.GetFootprint(position, cover.GetGridSizeX(), cover.GetGridSizeY()) : null;

			return cells != null && cells.TrueForAll(cover.CheckPlacement);
		}

		/// <summary>
		/// A soldier may go to a cell inside the grid that nothing but itself (or a trap) stands on.
		/// </summary>
		public static bool CheckSoldierPlacement(Soldier soldier, Vector3 position, bool visualize)
		{
			Grid grid = Grid.GetActiveGrid();

			return grid != null && !grid.IsOutOfBounds(position) && grid.GetClosestCell(position).CheckPlacement(soldier);
		}

		public static bool CheckSoldierSpawnPlacement(Soldier soldier, GridCell cell, bool visualize)
		{
			return cell != null && cell.CheckPlacement(soldier);
		}

		public static bool CheckPlacement(GridActor gridActor, Vector3 position, bool visualize)
		{
			Grid grid = Grid.GetActiveGrid();

			return grid != null && !grid.IsOutOfBounds(position) && grid.GetClosestCell(position).CheckPlacement(gridActor);
		}

		/// <summary>
		/// Puts the cover on its cells, centred on them, and tells the scene.
		/// </summary>
		public static void PlaceCover(Cover cover, Vector3 position)
		{
			Grid grid = Grid.GetActiveGrid();
			int sizeX = cover.GetGridSizeX();
			int sizeY = cover.GetGridSizeY();

			cover.transform.position = grid.SnapToCells(position, sizeX, sizeY);
			grid.GetFootprint(cover.transform.position, sizeX, sizeY).ForEach(c => c.CoverLayer.AddOccupier(cover));

			cover.SetState(Cover.CoverState.Placed);
			CombatSceneDelegates.Get().CoverAdded(cover);
		}

		/// <summary>
		/// Takes the cover off the grid and tells the scene (for a cover that was placed).
		/// </summary>
		public static void RemoveCover(Cover cover)
		{
			Grid grid = Grid.GetActiveGrid();
			bool wasPlaced = false;

			if (grid != null)
			{
				for (int x = 0; x < grid.CellCountX; x++)
				{
					for (int y = 0; y < grid.CellCountY; y++)
					{
						GridCellLayerBase<Cover> layer = grid.GetCell(x, y).CoverLayer;
						wasPlaced |= layer.Occupiers.Contains(cover);
						layer.RemoveOccupier(cover);
					}
				}
			}

			if (wasPlaced)
			{
				CombatSceneDelegates.Get().CoverRemoved(cover);
			}
		}

		public static Vector3 CalculateCenter(List<GridCell> cells)
		{
			if (cells.Count == 0)
			{
				return Vector3.zero;
			}

			Vector3 sum = Vector3.zero;
			cells.ForEach(c => sum += c.GetWorldPos());
			return sum / cells.Count;
		}

		/// <summary>
		/// The position moved inside the grid's area.
		/// </summary>
		public static Vector3 ClampWorldPositionToGridBounds(Vector3 position)
		{
			Grid grid = Grid.GetActiveGrid();
			if (grid == null)
			{
				return position;
			}

			Vector3 min = grid.transform.position;
			position.x = Mathf.Clamp(position.x, min.x, min.x + grid.CellCountX * grid.CellInfo.CellWorldSizeX);
			position.z = Mathf.Clamp(position.z, min.z, min.z + grid.CellCountY * grid.CellInfo.CellWorldSizeZ);
			return position;
		}

		/// <summary>
		/// The bounds moved (not resized) so that they lie inside the grid's area where they fit.
		/// </summary>
		public static Bounds ClampBoundsToGridGUIBounds(Bounds bounds)
		{
			Grid grid = Grid.GetActiveGrid();
			if (grid == null)
			{
				return bounds;
			}

			Vector3 min = grid.transform.position;
			Vector3 max = min + new Vector3(grid.CellCountX * grid.CellInfo.CellWorldSizeX, 0.0f, grid.CellCountY * grid.CellInfo.CellWorldSizeZ);
			Vector3 center = bounds.center;
			center.x = Mathf.Clamp(center.x, min.x + bounds.extents.x, Mathf.Max(min.x + bounds.extents.x, max.x - bounds.extents.x));
			center.z = Mathf.Clamp(center.z, min.z + bounds.extents.z, Mathf.Max(min.z + bounds.extents.z, max.z - bounds.extents.z));
			bounds.center = center;
			return bounds;
		}

		/// <summary>
		/// The distance in cells between two objects on the grid: the larger of the column and the
		/// row difference of the cells under them (a neighbour, also diagonal, is at 1).
		/// </summary>
		public static int CalcCellDistance(Component a, Component b)
		{
			Grid grid = Grid.GetActiveGrid();
			GridCell cellA = grid.GetClosestCell(a.transform.position);
			GridCell cellB = grid.GetClosestCell(b.transform.position);

			return Mathf.Max(Mathf.Abs(cellA.CellIndexX - cellB.CellIndexX), Mathf.Abs(cellA.CellIndexY - cellB.CellIndexY));
		}
	}
}
