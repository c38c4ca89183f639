using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Shows on the grid where a soldier's special ability being aimed can reach, with its icon.
	/// </summary>
	public class GridVisualizationLayerSpecialAbility : MonoBehaviour
	{
		private const string TAG = "GridVisualizationLayerSpecialAbility: ";

		private readonly List<GridCell> _VisualizedCells = new List<GridCell>();

		public List<GridCell> VisualizedCells { get { return _VisualizedCells; } }

		public Sprite VisualizedIcon { get; private set; }

		public void VisualizeSpecialAbilityRange(Vector3 center, int rangeX, int rangeY, Sprite icon)
		{
			Grid grid = Grid.GetActiveGrid();

			_VisualizedCells.Clear();
			_VisualizedCells.AddRange(grid.GetCellsInRange(grid.GetClosestCell(center), rangeX * 2 + 1, rangeY * 2 + 1));
			VisualizedIcon = icon;
		}

		public void StopGridRangeVisualization()
		{
			_VisualizedCells.Clear();
			VisualizedIcon = null;
		}
	}
}
