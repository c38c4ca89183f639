using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The range shown on the grid around a unit: the cells within rangeX columns and rangeY rows
	/// of the center cell, shown at a visibility from 0 (hidden) to 1.
	/// </summary>
	public class GridRangeMeshBuilder : MonoBehaviour
	{
		private const string TAG = "GridRangeMeshBuilder: ";

		private readonly List<GridCell> _RangeCells = new List<GridCell>();

		public List<GridCell> RangeCells { get { return _RangeCells; } }

		public float Visibility { get; private set; }

		/// <summary>
		/// When set, the range object is removed once it is hidden.
		/// </summary>
		public bool DestroyMeshWhenNotVisible { get; set; }

		public void RebuildGridRangeMesh(GridCell center, int rangeX, int rangeY, SoldierSpecialAbilityHandler specialAbility)
		{
			_RangeCells.Clear();
			_RangeCells.AddRange(Grid.GetActiveGrid().GetCellsInRange(center, rangeX * 2 + 1, rangeY * 2 + 1));
		}

		public void SetMeshVisibility(float visibility)
		{
			Visibility = Mathf.Clamp01(visibility);

			if (Visibility <= 0.0f && DestroyMeshWhenNotVisible)
			{
				Destroy(gameObject);
			}
		}
	}
}
