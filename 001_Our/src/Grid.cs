using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The flat combat grid: CellCountX columns along world X (the attack runs towards +X) and
	/// CellCountY rows along world Z, starting at this object's position (the corner of cell 0,0).
	/// A multi-cell object covers its size in cells around the cell closest to its position.
	/// </summary>
	public class Grid : MonoBehaviour
	{
		private const string TAG = "Grid: ";

		[Serializable]
		public class GridCellInfo
		{
			public float CellWorldSizeX = 1.0f;
			public float CellWorldSizeZ = 1.0f;
		}

		[SerializeField]
		private int _CellCountX = 20;

		[SerializeField]
		private int _CellCountY = 8;

		[SerializeField]
		private GridCellInfo _CellInfo = new GridCellInfo();

		private static Grid _ActiveGrid;
		private GridCell[,] _Cells;

		#region Properties
		public GridCellInfo CellInfo { get { return _CellInfo; } }
		public int CellCountX { get { return _CellCountX; } }
		public int CellCountY { get { return _CellCountY; } }
		#endregion

		#region Init/Destroy
		public static Grid GetActiveGrid()
		{
			return _ActiveGrid;
		}

		void Awake()
		{
			_ActiveGrid = this;

			_Cells = new GridCell[_CellCountX, _CellCountY];
			for (int x = 0; x < _CellCountX; x++)
			{
				for (int y = 0; y < _CellCountY; y++)
				{
					_Cells[x, y] = new GridCell(this, x, y);
				}
			}
		}

		void OnDestroy()
		{
			if (_ActiveGrid == this)
			{
				_ActiveGrid = null;
			}
		}
		#endregion

		#region Cells
		public bool IsValidCellIndex(int x, int y)
		{
			return x >= 0 && y >= 0 && x < _CellCountX && y < _CellCountY;
		}

		public GridCell GetCell(int x, int y)
		{
			return IsValidCellIndex(x, y) ? _Cells[x, y] : null;
		}

		public Vector3 GetCellWorldPos(int x, int y)
		{
			return transform.position + new Vector3((x + 0.5f) * _CellInfo.CellWorldSizeX, 0.0f, (y + 0.5f) * _CellInfo.CellWorldSizeZ);
		}

		private int CellIndexX(Vector3 position)
		{
			return Mathf.FloorToInt((position.x - transform.position.x) / _CellInfo.CellWorldSizeX);
		}

		private int CellIndexY(Vector3 position)
		{
			return Mathf.FloorToInt((position.z - transform.position.z) / _CellInfo.CellWorldSizeZ);
		}

		public bool IsOutOfBounds(Vector3 position)
		{
			return !IsValidCellIndex(CellIndexX(position), CellIndexY(position));
		}

		/// <summary>
		/// The cell under the position; outside the grid, the nearest cell on its edge.
		/// </summary>
		public GridCell GetClosestCell(Vector3 position)
		{
			return _Cells[Mathf.Clamp(CellIndexX(position), 0, _CellCountX - 1), Mathf.Clamp(CellIndexY(position), 0, _CellCountY - 1)];
		}

		/// <summary>
		/// The index range (end excluded) of a span of range cells around the center cell, cut at
		/// the grid's edge: range 3 around column 5 gives 4 to 7.
		/// </summary>
		public void GetGridBoundsX(GridCell center, int range, out int startIndex, out int endIndex)
		{
			startIndex = Mathf.Max(0, center.CellIndexX - range / 2);
			endIndex = Mathf.Min(_CellCountX, center.CellIndexX - range / 2 + range);
		}

		public void GetGridBoundsY(GridCell center, int range, out int startIndex, out int endIndex)
		{
			startIndex = Mathf.Max(0, center.CellIndexY - range / 2);
			endIndex = Mathf.Min(_CellCountY, center.CellIndexY - range / 2 + range);
		}

		public List<GridCell> GetCellsInRange(GridCell center, int rangeX, int rangeY)
		{
			var cells = new List<GridCell>();

			int startX, endX, startY, endY;
			GetGridBoundsX(center, rangeX, out startX, out endX);
			GetGridBoundsY(center, rangeY, out startY, out endY);

			for (int x = startX; x < endX; x++)
			{
				for (int y = startY; y < endY; y++)
				{
					cells.Add(_Cells[x, y]);
				}
			}

			return cells;
		}

		/// <summary>
		/// The first column of a sizeX wide object at the position: its cells lie around the
		/// position (an odd size centred on the cell under it, an even one on the nearest cell edge).
		/// </summary>
		private int FootprintStartX(Vector3 position, int sizeX)
		{
			return Mathf.FloorToInt((position.x - transform.position.x) / _CellInfo.CellWorldSizeX - sizeX * 0.5f + 0.5f);
		}

		private int FootprintStartY(Vector3 position, int sizeY)
		{
			return Mathf.FloorToInt((position.z - transform.position.z) / _CellInfo.CellWorldSizeZ - sizeY * 0.5f + 0.5f);
		}

		/// <summary>
		/// The cells a sizeX by sizeY object at the position covers; null when part of it lies
		/// outside the grid.
		/// </summary>
		public List<GridCell> GetFootprint(Vector3 position, int sizeX, int sizeY)
		{
			var cells = new List<GridCell>();
			int startX = FootprintStartX(position, sizeX);
			int startY = FootprintStartY(position, sizeY);

			for (int x = startX; x < startX + sizeX; x++)
			{
				for (int y = startY; y < startY + sizeY; y++)
				{
					GridCell cell = GetCell(x, y);
					if (cell == null)
					{
						return null;
					}
					cells.Add(cell);
				}
			}

			return cells;
		}

		/// <summary>
		/// The world position that centres a sizeX by sizeY object on the cells it covers.
		/// </summary>
		public Vector3 SnapToCells(Vector3 position, int sizeX, int sizeY)
		{
			return new Vector3(
				transform.position.x + (FootprintStartX(position, sizeX) + sizeX * 0.5f) * _CellInfo.CellWorldSizeX,
				position.y,
				transform.position.z + (FootprintStartY(position, sizeY) + sizeY * 0.5f) * _CellInfo.CellWorldSizeZ);
		}
		#endregion

		#region Placement
		private delegate bool CellCheck(GridCell cell);

		private bool CheckFootprint(Vector3 position, int sizeX, int sizeY, CellCheck check)
		{
			List<GridCell> cells = GetFootprint(position, sizeX, sizeY);
			return cells != null && cells.TrueForAll(c => check(c));
		}

		private void ForFootprint(Vector3 position, int sizeX, int sizeY, Action<GridCell> action)
		{
			List<GridCell> cells = GetFootprint(position, sizeX, sizeY);
			if (cells != null)
			{
				cells.ForEach(action);
			}
		}

		private void ForAllCells(Action<GridCell> action)
		{
			foreach (GridCell cell in _Cells)
			{
				action(cell);
			}
		}

		public bool CheckPlacement(StandardGridObject standard, Vector3 position, int sizeX, int sizeY)
		{
			return CheckFootprint(position, sizeX, sizeY, c => c.CheckPlacement(standard));
		}

		public bool CheckPlacement(TurretBase turret, Vector3 position, int sizeX, int sizeY)
		{
			return CheckFootprint(position, sizeX, sizeY, c => c.CheckPlacement(turret));
		}

		public bool CheckPlacement(PowerGeneratorBase supply, Vector3 position, int sizeX, int sizeY)
		{
			return CheckFootprint(position, sizeX, sizeY, c => c.CheckPlacement(supply));
		}

		public bool CheckPlacement(TrapBase trap, Vector3 position, int sizeX, int sizeY)
		{
			return CheckFootprint(position, sizeX, sizeY, c => c.CheckPlacement(trap));
		}

		public void AddOccupier(StandardGridObject standard, Vector3 position, int sizeX, int sizeY)
		{
			ForFootprint(position, sizeX, sizeY, c => c.StandardLayer.AddOccupier(standard));
		}

		public void AddOccupier(TurretBase turret, Vector3 position, int sizeX, int sizeY)
		{
			ForFootprint(position, sizeX, sizeY, c => c.TurretLayer.AddOccupier(turret));
		}

		public void AddOccupier(PowerGeneratorBase supply, Vector3 position, int sizeX, int sizeY)
		{
			ForFootprint(position, sizeX, sizeY, c => c.PowerSupplyLayer.AddOccupier(supply));
		}

		public void AddOccupier(TrapBase trap, Vector3 position, int sizeX, int sizeY)
		{
			ForFootprint(position, sizeX, sizeY, c => c.TrapLayer.AddOccupier(trap));
		}

		/// <summary>
		/// Takes the object off every cell it stands on (the position and size are not needed).
		/// </summary>
		public void RemoveOccupier(TurretBase turret, Vector3 position, int sizeX, int sizeY)
		{
			ForAllCells(c => c.TurretLayer.RemoveOccupier(turret));
		}

		public void RemoveOccupier(PowerGeneratorBase supply, Vector3 position, int sizeX, int sizeY)
		{
			ForAllCells(c => c.PowerSupplyLayer.RemoveOccupier(supply));
		}

		public void RemoveOccupier(TrapBase trap, Vector3 position, int sizeX, int sizeY)
		{
			ForAllCells(c => c.TrapLayer.RemoveOccupier(trap));
		}

		public void DisableCells(GridPlaceableObject actor, Vector3 position, int sizeX, int sizeY)
		{
			ForFootprint(position, sizeX, sizeY, c => c.Disable(actor));
		}

		public void EnableCells(GridPlaceableObject actor)
		{
			ForAllCells(c => c.Enable(actor));
		}
		#endregion
	}
}
