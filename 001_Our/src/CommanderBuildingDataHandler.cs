/*
 * Holds the per-level data for the commander building as a list indexed from level 1, and the list
 * length is the maximum level. Unlike the soldier and cover handlers, it uses fixed constant
 * strings for its level and upgrade-timer save keys rather than deriving them from another
 * handler's ID. Its Initialize adds nothing to the base setup.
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
	public class CommanderBuildingDataHandler : BuildingDataHandlerBase
	{
		// Log Tag
		private const string	TAG						= "CommanderBuildingDataHandler: ";

		/// <summary>
		/// These constants are returned unchanged by BuildingLevelSaveKey and BuildingTimerSaveKey,
		/// so editing either one changes the key used for this building's saved level or timer.
		/// </summary>
		private const string	_BuildingLevelSaveKey		= "Commander/BuildingLevel";
		private const string	_UpgradeTimerSaveKey		= "Commander/UpgradeTimer";

		///////////////////////////////////////
		// serializing properties

		[JsonProperty]
		[SerializeField]
		public List<BuildingLevelData>		_BuildingLevelData					= new List<BuildingLevelData>();

		///////////////////////////////////////
		// methods

		public override string GameDataTypeID
		{
			get
			{
				return "CommanderBuilding";
			}
		}

		public override int MaxBuildingLevel
		{
			get
			{
				// The list length is the level cap, and the setter resizes the list through the
				// SetSize extension.
				return _BuildingLevelData.Count;
			}
			set
			{
				_BuildingLevelData.SetSize( value );
			}
		}

		public override string BuildingName
		{
			get
			{
				return Localisation.Get().GetString("COMMANDER_BUILDING_NAME");
			}
		}

		public override string BuildingLevelSaveKey
		{
			get
			{
				return _BuildingLevelSaveKey;
			}
		}

		protected override string BuildingTimerSaveKey
		{
			get
			{
				return _UpgradeTimerSaveKey;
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
			// Level 1 maps to index 0, and a level outside the range 1 to MaxBuildingLevel throws
			// from the List indexer.
			return _BuildingLevelData[ level - 1 ];
		}

		///////////////////////////////////////
		// inner classes / structs

		[Serializable]
		public class	BuildingLevelData : BuildingLevelDataBase
		{
		}
	}
}
