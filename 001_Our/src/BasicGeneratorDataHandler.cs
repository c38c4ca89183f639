/*
 * Describes the basic power generator: one list of level data, filled in the inspector or by
 * Json.NET (its members are opt-in), serves as both the level count and the per-level lookup. The
 * name and description are looked up in Localisation on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// The basic power generator: only the base generator level data and properties.
	/// </summary>
	[JsonObject( MemberSerialization.OptIn )]
	public class BasicGeneratorDataHandler : PowerGeneratorDataHandlerBase
	{
		private const string TAG = "BasicGeneratorDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[SerializeField]
		[JsonProperty]
		private List<PowerGeneratorLevelDataBase> _PowerGeneratorLevelData = new List<PowerGeneratorLevelDataBase>();

		/*** PUBLIC METHODS ************************************************/

		public override string GameDataTypeID
		{
			get { return "BasicGenerator"; }
		}

		public override string EmplacementName
		{
			get { return Localisation.Get().GetString( "BASIC_GENERATOR_NAME" ); }
		}

		public override string EmplacementDescription
		{
			get { return Localisation.Get().GetString( "BASIC_GENERATOR_DESCRIPTION" ); }
		}

		/// <summary>
		/// Levels run from 1 to Count, so three entries give levels 1 to 3; asking
		/// GetEmplacementLevelData for 0 or Count + 1 goes past the list and throws.
		/// </summary>
		public override int MaxEmplacementLevel
		{
			get { return _PowerGeneratorLevelData.Count; }
		}

		public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData( int level )
		{
			// Levels are 1-based: level 1 reads index 0.
			return _PowerGeneratorLevelData[level - 1];
		}
	}
}
