/*
 * Holds the gate building's per-level configuration, its health value, and exposes it by 1-based
 * building level. The list length sets the maximum level, and the current level's entry is cached
 * by UpdateLevelBasedValues. The GUI methods combine the base building properties with a health
 * entry for display and upgrade comparison.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Our.TableEditor;
using UnityEngine;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GateBuildingDataHandler : BuildingDataHandlerBase
    {
        [Serializable, TableEditorRowLevelData]
        public class BuildingLevelData : BuildingLevelDataBase
        {
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn]
            public int                          _Health;
        }

        [Serializable]
        private struct GUIPropertiesConfig
        {
            [SerializeField]
            public BuildingGUIProperty.Config           _Health;
            [SerializeField]
            public BuildingUpgradeGUIProperty.Config    _UpgradeHealth;
        }

        private const string TAG = "GateDataHandler: ";

        private const string _BuildingLevelSaveKey     = "Gate/BuildingLevel";
        private const string _UpgradeTimerSaveKey      = "Gate/UpgradeTimer";

        [SerializeField, JsonProperty]
        private List<BuildingLevelData> _BuildingLevelData;

        private BuildingLevelData _CurrentPlayerProperties = null;
        [SerializeField]
        private GUIPropertiesConfig _GUIPropertiesConfig;

        /// <summary>
        /// MaxBuildingLevel is 0 until level data fills this list.
        /// </summary>
        public GateBuildingDataHandler()
        {
            _GUIPropertiesConfig = default(GUIPropertiesConfig);
            _BuildingLevelData = new List<BuildingLevelData>();
        }

        public override string GameDataTypeID
        {
            get { return "GateBuilding"; }
        }

        public override string BuildingName
        {
            get { return Localisation.Get().GetString("GATE_BUILDING_NAME"); }
        }

        public override string BuildingLevelSaveKey
        {
            get { return _BuildingLevelSaveKey; }
        }

        protected override string BuildingTimerSaveKey
        {
            get { return _UpgradeTimerSaveKey; }
        }

        /// <summary>
        /// The level count is the list length, and the setter resizes the list through SetSize.
        /// </summary>
        public override int MaxBuildingLevel
        {
            get
            {
                return _BuildingLevelData.Count;
            }
            set
            {
                _BuildingLevelData.SetSize(value);
            }
        }

        /// <summary>
        /// Fills the cache lazily on first access while built. When not built, it logs an error and
        /// returns whatever is cached, which is null after UpdateLevelBasedValues ran with the
        /// building unbuilt.
        /// </summary>
        public BuildingLevelData CurrentPlayerProperties
        {
            get
            {
                if (!IsBuildingBuilt)
                {
                    Debug.LogError(TAG + "Accessing gate building data while building wasn't even built!");
                }
                else if (_CurrentPlayerProperties == null)
                {
                    UpdateLevelBasedValues();
                }
                return _CurrentPlayerProperties;
            }
            private set
            {
                _CurrentPlayerProperties = value;
            }
        }

        /// <summary>
        /// Levels are 1-based: level 1 reads index 0. Level 0, or a level above MaxBuildingLevel,
        /// throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public BuildingLevelData GetBuildingLevelData(int level)
        {
            return _BuildingLevelData[level - 1];
        }

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs the base update before IsBuildingBuilt and BuildingLevel are read to refresh the
        /// cached entry.
        /// </summary>
        protected override void UpdateLevelBasedValues()
        {
            base.UpdateLevelBasedValues();
            if (IsBuildingBuilt)
            {
                CurrentPlayerProperties = GetBuildingLevelData(BuildingLevel);
            }
            else
            {
                CurrentPlayerProperties = null;
            }
        }

        /// <summary>
        /// Yields every base property first and appends health last.
        /// </summary>
        public override IEnumerable<BuildingGUIProperty> GetGUIProperties(int level)
        {
            foreach (BuildingGUIProperty property in base.GetGUIProperties(level))
            {
                yield return property;
            }

            BuildingLevelData levelData = GetBuildingLevelData(level);
            yield return new BuildingGUIProperty(levelData._Health, _GUIPropertiesConfig._Health);
        }

        /// <summary>
        /// Health is yielded first, then the base upgrade properties. Level 1 is compared against a
        /// fresh BuildingLevelData whose _Health is 0. With healths 100, 150, 220 and level 2, the
        /// values are previous 100, current 150 and max 220. As an iterator, these lookups run only
        /// when the result is enumerated.
        /// </summary>
        public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
        {
            BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

            BuildingLevelData prevLevelData = level == 1 ? new BuildingLevelData() : GetBuildingLevelData(level - 1);
            BuildingLevelData currLevelData = GetBuildingLevelData(level);
            BuildingLevelData maxLevelData = GetBuildingLevelData(MaxBuildingLevel);

            upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeHealth;
            upgradeProperty._PreviousLevelBaseValue = prevLevelData._Health;
            upgradeProperty._CurrentLevelBaseValue = currLevelData._Health;
            upgradeProperty._MaxLevelBaseValue = maxLevelData._Health;

            yield return upgradeProperty;

            foreach (BuildingUpgradeGUIProperty property in base.GetUpgradeGUIProperties(level))
            {
                yield return property;
            }
        }
    }
}
