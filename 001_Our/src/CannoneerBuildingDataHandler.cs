/*
 * Holds the static data for the cannoneer building: a list of per-level records indexed from level
 * 1, plus a skill-tree content lock. The list length doubles as the maximum level. The level and
 * upgrade-timer save keys come from SoldierBuildingDataHandlerUtils, using the ID of the cannoneer
 * soldier handler held by GameData. Initialize must run before SkillTreeLockDataHandler is used:
 * it sets up the base, builds the lock handler from the serialized lock data and the skill tree's
 * minimum unlock level, then calls the soldier handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Our;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;

namespace Our
{
	[JsonObject( MemberSerialization = MemberSerialization.OptIn )]
	public class CannoneerBuildingDataHandler : BuildingDataHandlerBase, ISoldierBuildingDataHandler
	{
		// Log Tag
		private const string	TAG						= "CannoneerBuildingDataHandler: ";

		private const string					_SkillTreeLockSaveKey				= "CannoneerBuilding/SkillTreeLock";

		///////////////////////////////////////
		// serializing properties

		[JsonProperty]
		[SerializeField]
		public List<BuildingLevelData>			_BuildingLevelData					= new List<BuildingLevelData>();

		/// <summary>
		/// Carries only SerializeField, so under the class's opt-in Json.NET mode this field is
		/// neither written to nor read from JSON.
		/// </summary>
		[SerializeField]
		protected ContentLockData				_SkillTreeLockData					= new ContentLockData();

		///////////////////////////////////////
		// methods

		public override string GameDataTypeID
		{
			get
			{
				return "CannoneerBuilding";
			}
		}

		public override int MaxBuildingLevel
		{
			get
			{
				// Levels are 1-based, so a list of 5 entries means levels 1 through 5.
				return _BuildingLevelData.Count;
			}
			set
			{
				_BuildingLevelData.SetSize( value );
			}
		}

		public string SoldierGameDataTypeID
		{
			get
			{
				return SoldierDataHandler.GameDataTypeID;
			}
		}

		public SoldierDataHandlerBase SoldierDataHandler
		{
			get
			{
				return GameData.Get().CannoneerDataHandler;
			}
		}

		public override string BuildingName
		{
			get
			{
				return Localisation.Get().GetString( "CANNONEER_BUILDING_NAME" );
			}
		}

		public override string BuildingLevelSaveKey
		{
			get
			{
				return SoldierBuildingDataHandlerUtils.GetSoldierBuildingLevelSaveKey( SoldierGameDataTypeID );
			}
		}

		protected override string BuildingTimerSaveKey
		{
			get
			{
				return SoldierBuildingDataHandlerUtils.GetSoldierBuildingUpgradeTimerSaveKey( SoldierGameDataTypeID );
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			SkillTreeLockDataHandler = new ContentLockDataHandler();
			// The skill tree of the soldier handler must already exist, because its minimum unlock
			// level is read here.
			SkillTreeLockDataHandler.Initialize( _SkillTreeLockData, this, SoldierDataHandler.SkillTree.GetMinUnlockLevel(), _SkillTreeLockSaveKey );

			// Runs last, after the base setup and the lock handler are in place.
			SoldierDataHandler.InitializeAfterBuilding();
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}
		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Level 1 reads index 0, and level 0 or any level above MaxBuildingLevel makes the
			// List indexer throw ArgumentOutOfRangeException.
			return _BuildingLevelData[ level - 1 ];
		}

		/// <summary>
		/// Stays null until Initialize assigns it.
		/// </summary>
		public ContentLockDataHandler SkillTreeLockDataHandler
		{
			get;
			private set;
		}

		///////////////////////////////////////
		// inner classes / structs

		[Serializable]
		public class BuildingLevelData : BuildingLevelDataBase
		{
		}
	}
}
