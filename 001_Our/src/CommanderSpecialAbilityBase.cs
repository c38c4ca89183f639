using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public abstract class CommanderSpecialAbilityBase : MonoBehaviour
	{
		private const string TAG = "CommanderSpecialAbilityBase: ";

		protected abstract string CommanderAbilityDataHandlerGameDataID { get; }

		protected abstract void OnExecute(List<GridCell> affectedCells);

		/// <summary>
		/// Replaced by reference in Execute, so it is the caller's list, not a copy.
		/// </summary>
		protected List<GridCell> _AffectedCells = new List<GridCell>();

		[System.NonSerialized] // Used for analytics (remembers under which name is the ability saved)
		private CommanderAbilityDataHandler _CommanderAbilityDataHandler;

		public CommanderAbilityDataHandler CommanderAbilityDataHandler
		{
			get
			{
				// Resolved lazily on first use and cached; the ID comes from the subclass.
				if (_CommanderAbilityDataHandler == null)
				{
					_CommanderAbilityDataHandler = GameData.Get().ArsenalBuildingDataHandler.GetCommanderAbilityHandler(CommanderAbilityDataHandlerGameDataID);
				}
				return _CommanderAbilityDataHandler;
			}
		}

		/// <summary>
		/// Commander ability properties of the attached commander ability handler.
		/// </summary>
		public CommanderAbilityDataBase.AbilityPropertiesBase CommanderAbilityProperties
		{
			get { return CommanderAbilityDataHandler.CurrentAbilityProperties; }
		}

		/// <summary>
		/// Executes ability.
		/// </summary>
		/// <param name="affectedCells">Affected cells.</param>
		public void Execute(List<GridCell> affectedCells)
		{
			_AffectedCells = affectedCells;
			// Activated before OnExecute so that Invoke, coroutines and Update in subclasses can
			// run.
			gameObject.SetActive(true);
			OnExecute(affectedCells);

			// Sent after OnExecute, even if the subclass already destroyed itself for lack of a
			// target.
			AnalyticsEventSender.Get().SendCommanderAbilityUsed(CommanderAbilityDataHandler.AbilityName);
		}

		/// <summary>
		/// Executes the ability basing on rectangle affected area around recent position of this gameobject.
		/// </summary>
		public void Execute()
		{
			Execute(GetAffectedCellsFromCurrentPosition());
		}

		/// <summary>
		/// Just calculates range of grid indices affected by this ability at current position.
		/// </summary>
		/// <param name="centerCell">Center cell.</param>
		/// <param name="startIndexX">Start index x.</param>
		/// <param name="endIndexX">End index x.</param>
		/// <param name="startIndexY">Start index y.</param>
		/// <param name="endIndexY">End index y.</param>
		public void CalcGridRange(out GridCell centerCell, out int startIndexX, out int endIndexX, out int startIndexY, out int endIndexY)
		{
			int rangeX = CommanderAbilityDataHandler.CurrentAbilityProperties._AbilityRangeX;
			int rangeY = CommanderAbilityDataHandler.CurrentAbilityProperties._AbilityRangeY;

			Grid grid = CombatSceneController.Get().ActiveGrid;
			centerCell = grid.GetClosestCell(transform.position);

			// The range is centered on the grid cell closest to this object, not on its exact
			// position.
			grid.GetGridBoundsX(centerCell, rangeX, out startIndexX, out endIndexX);
			grid.GetGridBoundsY(centerCell, rangeY, out startIndexY, out endIndexY);
		}

		/// <summary>
		/// Just calculates range of grid indices affected by this ability at current position.
		/// </summary>
		/// <param name="startIndexX">Start index x.</param>
		/// <param name="endIndexX">End index x.</param>
		/// <param name="startIndexY">Start index y.</param>
		/// <param name="endIndexY">End index y.</param>
		public void CalcGridRange(out int startIndexX, out int endIndexX, out int startIndexY, out int endIndexY)
		{
			GridCell centerCell;
			CalcGridRange(out centerCell, out startIndexX, out endIndexX, out startIndexY, out endIndexY);
		}

		/// <summary>
		/// Returns square of affected grid cells based on recent position of this game object.
		/// </summary>
		/// <returns>The affected cells from current position.</returns>
		public List<GridCell> GetAffectedCellsFromCurrentPosition()
		{
			var affectedCells = new List<GridCell>();

			// Spawn at active grid at current position using current data.
			var grid = CombatSceneController.Get().ActiveGrid;

			int startIndexX, endIndexX, startIndexY, endIndexY;
			CalcGridRange(out startIndexX, out endIndexX, out startIndexY, out endIndexY);

			// Select target cells.
			for (int i = startIndexX; i < endIndexX; i++)
			{
				for (int j = startIndexY; j < endIndexY; j++)
				{
					affectedCells.Add(grid.GetCell(i, j));
				}
			}

			return affectedCells;
		}
	}
}
