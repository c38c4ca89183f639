/*
 * Holds the per-level data for the 1x3 cover building as a list indexed from level 1, and the list
 * length is the maximum level. Its save identity comes from the 1x3 cover data handler held by
 * GameData. That handler's GameDataTypeID is passed to CoverBuildingDataHandlerUtils to get both
 * the level and the upgrade-timer save keys. These properties call GameData.Get() each time they
 * are read, so they rely on that singleton being available.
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
	public class Cover1x3BuildingDataHandler : BuildingDataHandlerBase, ICoverBuildingDataHandler
	{
		// Log Tag
		private const string	TAG						= "Cover1x3BuildingDataHandler: ";

		///////////////////////////////////////
		// serializing properties

		[SerializeField]
		[JsonProperty]
		public List<BuildingLevelData>			_BuildingLevelData					= new List<BuildingLevelData>();

		///////////////////////////////////////
		// methods

		public override string GameDataTypeID
		{
			get
			{
				return "Cover1x3Building";
			}
		}

		public override int MaxBuildingLevel
		{
			get
			{
				// A list of 3 entries means levels 1 to 3, and the setter resizes the list through
				// SetSize.
				return _BuildingLevelData.Count;
			}
			set
			{
				_BuildingLevelData.SetSize( value );
			}
		}

		public string CoverGameDataTypeID
		{
			get
			{
				// Reads through CoverDataHandler, so it and both save keys follow that handler's
				// ID instead of this building's own "Cover1x3Building".
				return CoverDataHandler.GameDataTypeID;
			}
		}

		public CoverDataHandlerBase CoverDataHandler
		{
			get
			{
				return GameData.Get().Cover1x3DataHandler;
			}
		}

		public override string BuildingName
		{
			get
			{
				return Localisation.Get().GetString("COVER_1x3_BUILDING_NAME");
			}
		}

		public override string BuildingLevelSaveKey
		{
			get
			{
				return CoverBuildingDataHandlerUtils.GetCoverBuildingLevelSaveKey( CoverGameDataTypeID );
			}
		}

		protected override string BuildingTimerSaveKey
		{
			get
			{
				return CoverBuildingDataHandlerUtils.GetCoverBuildingUpgradeTimerSaveKey( CoverGameDataTypeID );
			}
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}
		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Level 1 reads index 0, and level 0 or any level above MaxBuildingLevel throws
			// ArgumentOutOfRangeException.
			return _BuildingLevelData[ level - 1 ];
		}

		///////////////////////////////////////
		// inner classes / structs

		[Serializable]
		public class BuildingLevelData : BuildingLevelDataBase
		{
		}
	}
}
