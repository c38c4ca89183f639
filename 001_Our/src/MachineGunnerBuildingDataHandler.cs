/*
 * Supplies the per-level data, display name, save keys and skill-tree lock for the building tied
 * to the machine gunner soldier. Level data is a 1-based view over one serialized list, so the
 * maximum level is just the list length. The soldier handler is read from the GameData singleton
 * on each access. It provides the ID that the level and timer save keys are built from, and the
 * skill tree's minimum unlock level for the lock. SkillTreeLockDataHandler stays null until
 * Initialize runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// With opt-in serialization, only members marked JsonProperty go into JSON, which here is just
	/// the level list; the skill-tree lock data is Unity-serialized only.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class MachineGunnerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
	{
		private const string TAG = "MachineGunnerBuildingDataHandler: ";

		//***************************************
		//			Building Data
		//***************************************

		[SerializeField][JsonProperty]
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

		private const string _SkillTreeLockSaveKey = "MachineGunnerBuilding/SkillTreeLock";

		//***************************************
		//			Getters / Setters
		//***************************************

		//***** GameDataTypeHandlerInterface *****

		public override string GameDataTypeID
		{
			get { return "MachineGunnerBuilding"; }
		}

		//***** BuildingDataHandlerBase *****

		public override int MaxBuildingLevel
		{
			get { return _BuildingLevelData.Count; }
			// Passes the new level count to the list's SetSize, so the getter reports whatever
			// length that leaves.
			set { _BuildingLevelData.SetSize(value); }
		}

		//***** ISoldierBuildingDataHandler *****

		public string SoldierGameDataTypeID
		{
			get { return SoldierDataHandler.GameDataTypeID; }
		}

		public SoldierDataHandlerBase SoldierDataHandler
		{
			get { return GameData.Get().MachineGunnerDataHandler; }
		}

		//***** GameDataTypeHandlerClassCommon *****

		public override string BuildingName
		{ 
			get { return Localisation.Get().GetString("MACHINE_GUNNER_BUILDING_NAME"); }
		}

		public override string BuildingLevelSaveKey
		{
			// These keys are built from the soldier's ID, not this building's GameDataTypeID, so
			// they follow whatever ID the soldier handler reports.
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
			// The lock handler gets the serialized lock data, this building as owner, the soldier
			// skill tree's minimum unlock level, and its own save key.
			SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);

			// Runs last, once the base setup and the lock handler both exist.
			SoldierDataHandler.InitializeAfterBuilding();
		}

		public override BuildingDataHandlerBase.BuildingLevelDataBase GetBuildingLevelDataBase(int level)
		{
			return GetBuildingLevelData(level);
		}

		public BuildingLevelData GetBuildingLevelData(int level)
		{
			// Levels are 1-based: level 1 reads index 0 and level MaxBuildingLevel reads the last
			// entry, while level 0 or a level above the count throws ArgumentOutOfRangeException.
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
