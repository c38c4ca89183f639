using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Shows on the grid the cells a commander ability being aimed will hit, with its icon.
	/// </summary>
	public class GridVisualizationLayerCommanderAbility : MonoBehaviour
	{
		private const string TAG = "GridVisualizationLayerCommanderAbility: ";

		private readonly List<GridCell> _VisualizedCells = new List<GridCell>();

		public List<GridCell> VisualizedCells { get { return _VisualizedCells; } }

		public Sprite VisualizedIcon { get; private set; }

		public void StartAbilityVisualization(List<GridCell> cells, Sprite icon)
		{
			_VisualizedCells.Clear();
			_VisualizedCells.AddRange(cells);
			VisualizedIcon = icon;
		}

		public void StopAbilityVisualization()
		{
			_VisualizedCells.Clear();
			VisualizedIcon = null;
		}
	}
}
