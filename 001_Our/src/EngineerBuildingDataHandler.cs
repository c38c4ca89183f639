/*
 * Sets up the engineer building: a list of per-level rows whose count is the maximum level, save
 * keys built from the engineer soldier handler's type ID, and a content lock for the skill tree.
 * Initialize runs the base setup and then creates the lock handler. The lock handler is given the
 * skill tree's minimum unlock level. After that, Initialize calls the soldier handler's
 * InitializeAfterBuilding, so the soldier side is set up only once the building and its lock
 * exist.
 */
#region Imports

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

#endregion // Imports

namespace Our
{
    /// <summary>
    /// Engineer.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EngineerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
    {
        #region Constants & Statics

        private const string TAG = "EngineerBuildingDataHandler: ";
        private const string _SkillTreeLockSaveKey = "EngineerBuilding/SkillTreeLock";

        #endregion // Constants & Statics

        #region Inspector

        [JsonProperty]
        [SerializeField]
        public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();
        
        /// <summary>
        /// This field has no JsonProperty, so under OptIn it is left out of JSON and only Unity
        /// serializes it.
        /// </summary>
        [SerializeField]
        protected ContentLockData _SkillTreeLockData = new ContentLockData();

        #endregion // Inspector

        #region Properties & Members

        public override string GameDataTypeID { get { return "EngineerBuilding"; } }
        /// <summary>
        /// The maximum level equals the number of level rows, and setting it passes the new value
        /// to SetSize on the list.
        /// </summary>
        public override int MaxBuildingLevel
        {
            get { return _BuildingLevelData.Count; }
            set { _BuildingLevelData.SetSize(value); }
        }

        public string SoldierGameDataTypeID { get { return SoldierDataHandler.GameDataTypeID; } }

        /// <summary>
        /// This is looked up from the GameData singleton on each access and is not cached.
        /// </summary>
        public SoldierDataHandlerBase SoldierDataHandler { get { return GameData.Get().EngineerDataHandler; } }

        public override string BuildingName { get { return Localisation.Get().GetString("ENGINEER_BUILDING_NAME"); } }

        /// <summary>
        /// The key comes from the soldier type ID, so the building's saved level follows the
        /// engineer soldier handler's ID.
        /// </summary>
        public override string BuildingLevelSaveKey
        {
            get
            {
                return SoldierBuildingDataHandlerUtils.GetSoldierBuildingLevelSaveKey(SoldierGameDataTypeID);
            }
        }

        protected override string BuildingTimerSaveKey
        {
            get
            {
                return SoldierBuildingDataHandlerUtils.GetSoldierBuildingUpgradeTimerSaveKey(SoldierGameDataTypeID);
            }
        }

        public ContentLockDataHandler SkillTreeLockDataHandler { get; private set; }
        
        #endregion // Properties & Members

        #region Methods


        public override void Initialize()
        {
            base.Initialize();
            SkillTreeLockDataHandler = new ContentLockDataHandler();
            SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);

            // This runs after SkillTreeLockDataHandler is assigned, so the soldier handler can
            // already use it.
            SoldierDataHandler.InitializeAfterBuilding();
        }

        public override BuildingLevelDataBase GetBuildingLevelDataBase(int level)
        {
            return GetBuildingLevelData(level);
        }

        public BuildingLevelData GetBuildingLevelData(int level)
        {
            // Levels start at 1, so level 1 reads index 0. Level 0 or a level above Count throws
            // ArgumentOutOfRangeException.
            return _BuildingLevelData[level - 1];
        }
        #endregion // Methods

        #region Data Classes

        [Serializable]
        public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
        {
        }

        #endregion // Data Classes
    }
}
