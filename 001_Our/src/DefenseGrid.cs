using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A defense as it is stored: the emplacements (turrets, traps, power supplies, obstacles) on the combat
	/// grid, each as its data handler's ID and its cell. The player's own defense is kept in the
	/// save; an opponent's comes with its emplacement levels.
	/// </summary>
	public static class DefenseGrid
	{
		private const string TAG = "DefenseGrid: ";
		private const string _PlayerDefensesSaveKey = "DefenseGrid/PlayerDefenses";

		[JsonObject(MemberSerialization.OptIn)]
		public class DefenseGridEmplacement
		{
			[JsonProperty]
			public string _PlacementDataHandlerID;

			[JsonProperty]
			public int _CellIndexX;

			[JsonProperty]
			public int _CellIndexY;
		}

		private delegate int LevelOfEmplacement(EmplacementDataHandlerBase dataHandler);

		public static string SerializeCurrentDefensesToString()
		{
			var emplacements = new List<DefenseGridEmplacement>();
			Grid grid = Grid.GetActiveGrid();

			if (grid != null)
			{
				foreach (TurretBase turret in Object.FindObjectsOfType<TurretBase>())
				{
					emplacements.Add(CreateEmplacement(grid, turret, turret.CachedDataHandler));
				}
				foreach (TrapBase trap in Object.FindObjectsOfType<TrapBase>())
				{
					emplacements.Add(CreateEmplacement(grid, trap, trap.CachedDataHandler));
				}
				foreach (PowerGeneratorBase generator in Object.FindObjectsOfType<PowerGeneratorBase>())
				{
					emplacements.Add(CreateEmplacement(grid, generator, generator.CachedDataHandler));
				}
				foreach (GridActor obstacle in PlacedObstacles())
				{
					emplacements.Add(CreateEmplacement(grid, obstacle, obstacle.CachedDataHandler));
				}
			}

			return JsonConvert.SerializeObject(emplacements);
		}

		public static List<DefenseGridEmplacement> DeserializeGridEmplacementsFromString(string serializedEmplacements)
		{
			if (string.IsNullOrEmpty(serializedEmplacements))
			{
				return new List<DefenseGridEmplacement>();
			}

			return JsonConvert.DeserializeObject<List<DefenseGridEmplacement>>(serializedEmplacements) ?? new List<DefenseGridEmplacement>();
		}

		public static void SavePlayerDefenses(out string serializedDefenses)
		{
			serializedDefenses = SerializeCurrentDefensesToString();
			GameSaveController.Get().SetString(_PlayerDefensesSaveKey, serializedDefenses);
		}

		public static void LoadPlayerDefenses()
		{
			string serializedDefenses;
			LoadPlayerDefenses(out serializedDefenses);
		}

		/// <summary>
		/// Puts the player's saved defense on the grid, at the player's emplacement levels. With none
		/// saved, the serialized form is that of an empty grid.
		/// </summary>
		public static void LoadPlayerDefenses(out string serializedDefenses)
		{
			serializedDefenses = GameSaveController.Get().GetString(_PlayerDefensesSaveKey, "[]");
			LoadDefenses(serializedDefenses, dataHandler => dataHandler.CurrentLevel);
		}

		/// <summary>
		/// Puts an opponent's defense on the grid, at its levels by data handler ID.
		/// </summary>
		public static void LoadDefenses(string serializedDefenses, Dictionary<string, int> emplacementLevels)
		{
			LoadDefenses(serializedDefenses, dataHandler =>
			{
				int level;
				return emplacementLevels != null && emplacementLevels.TryGetValue(dataHandler.GameDataTypeID, out level) ? level : EmplacementDataHandlerBase._MinEmplacementLevel;
			});
		}

		/// <summary>
		/// Takes every emplacement off the grid at once.
		/// </summary>
		public static void ClearGridEmplacements()
		{
			foreach (TurretBase turret in Object.FindObjectsOfType<TurretBase>())
			{
				turret.DestroyTurretImmediate();
			}
			foreach (TrapBase trap in Object.FindObjectsOfType<TrapBase>())
			{
				trap.DestroyTrapImmediate();
			}
			foreach (PowerGeneratorBase generator in Object.FindObjectsOfType<PowerGeneratorBase>())
			{
				generator.DestroyGeneratorImmediate();
			}
			foreach (GridActor obstacle in PlacedObstacles())
			{
				Object.DestroyImmediate(obstacle.gameObject);
			}
		}

		//! The obstacles placed on the grid (registered while enabled), as a copy: destroying one unregisters it.
		private static GridActor[] PlacedObstacles()
		{
			return ObstacleManager.Get() != null ? ObstacleManager.Get().AllObstacles.ToArray() : new GridActor[0];
		}

		private static DefenseGridEmplacement CreateEmplacement(Grid grid, Component emplacement, GameDataHandlerBase dataHandler)
		{
			GridCell cell = grid.GetClosestCell(emplacement.transform.position);

			return new DefenseGridEmplacement()
			{
				_PlacementDataHandlerID = dataHandler.GameDataTypeID,
				_CellIndexX = cell.CellIndexX,
				_CellIndexY = cell.CellIndexY
			};
		}

		private static void LoadDefenses(string serializedDefenses, LevelOfEmplacement levelOf)
		{
			ClearGridEmplacements();

			Grid grid = Grid.GetActiveGrid();

			foreach (DefenseGridEmplacement emplacement in DeserializeGridEmplacementsFromString(serializedDefenses))
			{
				EmplacementDataHandlerBase dataHandler = GameData.Get().GetDataHandler<EmplacementDataHandlerBase>(emplacement._PlacementDataHandlerID);
				if (dataHandler == null || dataHandler.SpawnPrefab == null || !grid.IsValidCellIndex(emplacement._CellIndexX, emplacement._CellIndexY))
				{
					Debug.LogError(TAG + "Cannot place emplacement " + emplacement._PlacementDataHandlerID + "!");
					continue;
				}

				GameObject spawned = Object.Instantiate(dataHandler.SpawnPrefab, grid.GetCellWorldPos(emplacement._CellIndexX, emplacement._CellIndexY), Quaternion.identity);
				int level = Mathf.Max(EmplacementDataHandlerBase._MinEmplacementLevel, levelOf(dataHandler));

				TurretBase turret = spawned.GetComponent<TurretBase>();
				if (turret != null)
				{
					turret.SetLevel(level);
				}
				TrapBase trap = spawned.GetComponent<TrapBase>();
				if (trap != null)
				{
					trap.SetLevel(level);
				}
				PowerGeneratorBase generator = spawned.GetComponent<PowerGeneratorBase>();
				if (generator != null)
				{
					generator.SetLevel(level);
				}

				// In the editor the layout spends its command points, as placing it by hand does.
				if (DefenseEditorController.Get() != null)
				{
					DefenseEditorController.Get().DecreaseCommandPoints(dataHandler.GetEmplacementProperties(level)._CommandPointsCost);
				}
			}
		}
	}
}
