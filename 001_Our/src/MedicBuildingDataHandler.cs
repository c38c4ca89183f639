/*
 * Holds the medic building's per-level data, localized name, save keys and skill-tree lock, tying
 * them to the medic soldier handler from the GameData singleton. The level list is the only
 * JSON-serialized member, and its length is the maximum level. Level and upgrade-timer save keys
 * derive from the soldier's ID. Initialize builds the lock handler from the soldier skill tree's
 * minimum unlock level and then lets the soldier handler finish its own setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class MedicBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
	{
		private const string TAG = "MedicBuildingDataHandler: ";

		//***************************************
		//			Building Data
		//***************************************

		[JsonProperty][SerializeField]
		public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		//***************************************
		//			Skill Tree Lock
		//***************************************

		[SerializeField]
		protected ContentLockData _SkillTreeLockData = new ContentLockData();
		public ContentLockDataHandler SkillTreeLockDataHandler { get; private set; }

		//***************************************
		//			Save Keys
		//***************************************

		private const string _SkillTreeLockSaveKey = "MedicBuilding/SkillTreeLock";

		//***************************************
		//			Getters / Setters
		//***************************************

		//***** GameDataTypeHandlerInterface *****

		public override string GameDataTypeID
		{
			get { return "MedicBuilding"; }
		}

		//***** BuildingDataHandlerBase *****

		public override int MaxBuildingLevel
		{
			get { return _BuildingLevelData.Count; }
			// Resizing goes through the list's SetSize, since the list length is the level count.
			set { _BuildingLevelData.SetSize(value); }
		}

		//***** ISoldierBuildingDataHandler *****

		public string SoldierGameDataTypeID
		{
			get { return SoldierDataHandler.GameDataTypeID; }
		}

		public SoldierDataHandlerBase SoldierDataHandler
		{
			get { return GameData.Get().MedicDataHandler; }
		}

		//***** GameDataTypeHandlerClassCommon *****

		public override string BuildingName
		{ 
			get { return Localisation.Get().GetString("MEDIC_BUILDING_NAME"); }
		}

		public override string BuildingLevelSaveKey
		{
			// Derived from the medic soldier's ID, so if that ID changes, the key the building
			// level is stored under changes too.
			get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingLevelSaveKey(SoldierGameDataTypeID); }
		}
		protected override string BuildingTimerSaveKey
		{
			get { return SoldierBuildingDataHandlerUtils.GetSoldierBuildingUpgradeTimerSaveKey(SoldierGameDataTypeID); }
		}

		//***************************************
		//			Public Functions
		//***************************************

		public override void Initialize()
		{
			base.Initialize();

			SkillTreeLockDataHandler = new ContentLockDataHandler();
			// The lock handler is created here, so callers reading SkillTreeLockDataHandler before
			// Initialize get null.
			SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);

			// Called after the lock handler is set up, so the soldier handler's post-building step
			// sees an initialized building.
			SoldierDataHandler.InitializeAfterBuilding();
		}

		public override BuildingDataHandlerBase.BuildingLevelDataBase GetBuildingLevelDataBase(int level)
		{
			return GetBuildingLevelData(level);
		}

		public BuildingLevelData GetBuildingLevelData(int level)
		{
			// Converts the 1-based level to a list index, so with three entries levels 1 to 3 map
			// to indices 0 to 2, and any other level throws.
			return _BuildingLevelData[level - 1];
		}

		//***************************************
		//			Sub-Classes
		//***************************************

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
		}
	}
}
