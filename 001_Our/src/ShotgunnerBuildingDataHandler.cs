/*
 * Building data for the shotgunner soldier building: per-level data counted from level 1, a skill
 * tree lock, and save keys derived from the soldier's type ID. Initialize runs the base setup
 * first. It then builds the skill tree lock handler from the soldier skill tree's minimum unlock
 * level. Last, it lets the soldier data finish its own setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ShotgunnerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
	{
		private const string TAG = "ShotgunnerBuildingDataHandler: ";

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
		/// <summary>
		/// Null until Initialize runs.
		/// </summary>
		public ContentLockDataHandler SkillTreeLockDataHandler { get; private set; }

		//***************************************
		//			Save Keys
		//***************************************

		private const string _SkillTreeLockSaveKey = "ShotgunnerBuilding/SkillTreeLock";

		//***************************************
		//			Getters / Setters
		//***************************************

		//***** GameDataTypeHandlerInterface *****

		public override string GameDataTypeID
		{
			get { return "ShotgunnerBuilding"; }
		}

		//***** BuildingDataHandlerBase *****

		public override int MaxBuildingLevel
		{
			get { return _BuildingLevelData.Count; }
			// Setting the maximum level resizes the level list.
			set { _BuildingLevelData.SetSize(value); }
		}

		//***** ISoldierBuildingDataHandler *****

		public string SoldierGameDataTypeID
		{
			// This ID also builds the level and timer save keys below, so those keys follow the
			// soldier's type ID.
			get { return SoldierDataHandler.GameDataTypeID; }
		}

		public SoldierDataHandlerBase SoldierDataHandler
		{
			get { return GameData.Get().ShotgunnerDataHandler; }
		}

		//***** GameDataTypeHandlerClassCommon *****

		public override string BuildingName
		{ 
			get { return Localisation.Get().GetString("SHOTGUNNER_BUILDING_NAME"); }
		}

		public override string BuildingLevelSaveKey
		{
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
			// The lock reads the soldier's skill tree, so SoldierDataHandler must be available by
			// the time this runs.
			SkillTreeLockDataHandler.Initialize(_SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey);

			// Runs last, after the building's base setup and its skill tree lock exist.
			SoldierDataHandler.InitializeAfterBuilding();
		}

		public override BuildingDataHandlerBase.BuildingLevelDataBase GetBuildingLevelDataBase(int level)
		{
			return GetBuildingLevelData(level);
		}

		public BuildingLevelData GetBuildingLevelData(int level)
		{
			// Levels start at 1; level 0, or a level above the list's count, throws.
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
