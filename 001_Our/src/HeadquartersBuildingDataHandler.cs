/*
 * Stores the headquarters level table and turns the current level into player-wide limits: unit
 * types allowed in battle, soft currency storage and command points. UpdateLevelBasedValues copies
 * the matching row into a fresh HeadquarterProperties object. CurrentPlayerProperties and
 * CurrentPlayerCommandPoints read from that object. Unlike the soldier buildings, the save keys
 * here are fixed strings. The GUI methods add entries for coin storage, scrap storage and command
 * points to those produced by the base class.
 */
#region Imports

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;

#endregion // Imports

namespace Our
{
    /// <summary>
    /// Headquarters.
    /// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class HeadquartersBuildingDataHandler : BuildingDataHandlerBase
	{
        #region Constants & Statics

		private const string TAG = "HeadquartersBuildingDataHandler: ";
		private const string _BuildingLevelSaveKey = "Headquarters/BuildingLevel";
		private const string _UpgradeTimerSaveKey = "Headquarters/UpgradeTimer";

		#endregion // Constants & Statics

        #region Inspector
		
		[JsonProperty]
		[SerializeField]
        public List<BuildingLevelData> _BuildingLevelData;
		
		/// <summary>
		/// This field is not JSON-serialized; only Unity fills it. It pairs each displayed value
		/// with its display settings.
		/// </summary>
		[SerializeField]
		private GUIPropertiesConfig _GUIPropertiesConfig;

		#endregion // Inspector

        #region Construction

		public HeadquartersBuildingDataHandler()
		{
			// This starts with every display config at its default value.
			_GUIPropertiesConfig = default(GUIPropertiesConfig);
            _BuildingLevelData = new List<BuildingLevelData>();
		}

		#endregion // Construction

        #region Properties & Members

        public override string GameDataTypeID { get { return "HeadquartersBuilding"; } }
        public override int MaxBuildingLevel
        {
            get { return _BuildingLevelData.Count; }
            set { _BuildingLevelData.SetSize(value); }
        }

        public override string BuildingName { get { return Localisation.Get().GetString("HEADQUARTERS_BUILDING_NAME"); } }

        public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

        protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		#endregion // Properties & Memebers

		#region Methods

        public override void Initialize()
        {
            base.Initialize();
        }

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        public BuildingLevelData GetBuildingLevelData(int level)
        {
            // The error is only logged and does not return. For level 0 the next line still reads
            // index -1 and throws ArgumentOutOfRangeException.
            if (level <= 0)
            {
                Debug.LogError("HeadquartersBuildingDataHandler: Headquarters is not built yet! Use correct GameSave data.");
            }
            return _BuildingLevelData[level - 1];
        }
	
		/// <summary>
		/// Get the user's current Player HQ Properties.
		/// </summary>
		public HeadquarterProperties CurrentPlayerProperties { get; private set; }

        /// <summary>
        /// Get the User's Current Command Points.
        /// </summary>
		public int CurrentPlayerCommandPoints { get { return CurrentPlayerProperties._CommandPoints; } }

        /// <summary>
        /// Returns the Command Points available for a certain HQ level.
        /// </summary>
        public int CalculateCommandPointsForLevel(int level)
        {
            // This uses the same lookup, where levels start at 1. For example, level 3 reads the
            // third row's _CommandPoints.
            return GetBuildingLevelData(level)._CommandPoints;
        }

        protected override void UpdateLevelBasedValues()
		{
            // The base values are updated before the headquarters row is read.
            base.UpdateLevelBasedValues();
			// Set the Unit Types as well as currency cap available to the player user
			// based on the HQ Level of the player.
			var data = GetBuildingLevelData(!IsBuildingBuilt ? 1 : BuildingLevel);
			// If the building is not built yet, the row for level 1 is used.
			// CurrentPlayerProperties is set only here, so it stays null until this method has
			// run, and CurrentPlayerCommandPoints cannot be read before then.
			CurrentPlayerProperties = new HeadquarterProperties ();
			CurrentPlayerProperties._MaxUnitTypesInBattle = data._MaxUnitTypesInBattle;
			CurrentPlayerProperties._SoftCurrencyStorage = data._SoftCurrencyStorage;
			CurrentPlayerProperties._CommandPoints = data._CommandPoints;
		}

		public override IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
		{
			// The base entries come first, followed by the three headquarters entries in a fixed
			// order.
			foreach (var p in base.GetGUIProperties(level))
			{
				yield return p;
			}
			
            var levelData = GetBuildingLevelData(level);
			yield return new BuildingGUIProperty(levelData._SoftCurrencyStorage._Coins, _GUIPropertiesConfig._StorageCapacityCoins);
			// Scrap storage is read from the _Resources field of the soft currency.
			yield return new BuildingGUIProperty(levelData._SoftCurrencyStorage._Resources, _GUIPropertiesConfig._StorageCapacityScraps);
			yield return new BuildingGUIProperty(levelData._CommandPoints, _GUIPropertiesConfig._CommandPoints);
		}

		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
		{
			// One variable is refilled for each of the three entries before it is yielded.
			var upgradeProperty = new BuildingUpgradeGUIProperty();
			// Level 1 has no earlier row, so a new BuildingLevelData with its field initial values
			// stands in as the previous level. For example, the previous command points at level 1
			// are 0.
			var prevLevelData = level == 1 ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
			var currLevelData = GetBuildingLevelData(level);
			// The row at index Count - 1 is the maximum level, and it gives each entry its upper
			// value.
			var maxLevelData = GetBuildingLevelData(MaxBuildingLevel);
			
			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeStorageCapacityCoins;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._SoftCurrencyStorage._Coins;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._SoftCurrencyStorage._Coins;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._SoftCurrencyStorage._Coins;
			yield return upgradeProperty;
			
			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeStorageCapacityScraps;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._SoftCurrencyStorage._Resources;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._SoftCurrencyStorage._Resources;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._SoftCurrencyStorage._Resources;
			yield return upgradeProperty;
			
			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeCommandPoints;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._CommandPoints;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._CommandPoints;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._CommandPoints;
			yield return upgradeProperty;

			// Here the base entries come after the headquarters ones, which is the opposite order
			// from GetGUIProperties.
			foreach (var p in base.GetUpgradeGUIProperties(level))
			{
				yield return p;
			}
		}

		#endregion // Methods

        #region Data Classes

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			/// <summary>
			/// This row holds one headquarters level and is stored with both Unity and JSON.
			/// </summary>
			[SerializeField, JsonProperty]
			public int _MaxUnitTypesInBattle;

			[SerializeField, JsonProperty, IncrementedNumberColumn]
			public int _CommandPoints;
			
			[SerializeField, JsonProperty, ExpandColumn]
			public SoftCurrency _SoftCurrencyStorage = default(SoftCurrency);
		}

		/// <summary>
		/// This is a runtime copy of one level row. It has no serialization attributes and is
		/// rebuilt on every level update.
		/// </summary>
		public class HeadquarterProperties
		{
			public int _MaxUnitTypesInBattle;
			public SoftCurrency _SoftCurrencyStorage;
			public int _CommandPoints;
		}
		
		/// <summary>
		/// This private struct holds display settings set in the inspector. It has three settings
		/// for current values and three for upgrade comparisons.
		/// </summary>
		[Serializable]
		private struct GUIPropertiesConfig
		{
			[SerializeField]
			public BuildingGUIProperty.Config _StorageCapacityCoins;
			
			[SerializeField]
			public BuildingGUIProperty.Config _StorageCapacityScraps;
			
			[SerializeField]
			public BuildingGUIProperty.Config _CommandPoints;
			
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeStorageCapacityCoins;
			
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeStorageCapacityScraps;
			
			[SerializeField]
			public BuildingUpgradeGUIProperty.Config _UpgradeCommandPoints;
		}

		#endregion // Data Classes
	}
}
