/*
 * Describes the 1x1 cover type: its upgrade-level table loaded from JSON, its fixed type id, its
 * localised name and the building handler that decides its level. The key its level is saved under
 * comes from the type id through CoverBuildingDataHandlerUtils. Changing the id string therefore
 * also changes where the level is stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// The 1x1 cover: its level follows the 1x1 cover building.
	/// </summary>
	[JsonObject( MemberSerialization = MemberSerialization.OptIn )]
	public class Cover1x1DataHandler : CoverDataHandlerBase
	{
		// Log Tag
		private const string	TAG						= "Cover1x1DataHandler: ";

		///////////////////////////////////////
		// serializing properties

		[SerializeField]
		[JsonProperty]
		public List<CoverLevelData>			_CoverLevelData					= new List<CoverLevelData>();

		///////////////////////////////////////
		// methods

		public override string GameDataTypeID
		{
			get
			{
				return "Cover1x1";
			}
		}

		public override string CoverName
		{
			get
			{
				return Localisation.Get().GetString( "COVER_1x1_NAME" );
			}
		}

		public override BuildingDataHandlerBase CoverBuildingHandler
		{
			get
			{
				// The cover's level follows this building's handler in GameData.
				return GameData.Get().Cover1x1BuildingDataHandler;
			}
		}

		protected override string CoverLevelSaveKey
		{
			get
			{
				return CoverBuildingDataHandlerUtils.GetCoverBuildingLevelSaveKey( GameDataTypeID );
			}
		}

		protected override List<CoverLevelData> CoverUpgradeLevels
		{
			get
			{
				// The base class reads its upgrade levels from this serialized list.
				return _CoverLevelData;
			}
		}
	}
}
