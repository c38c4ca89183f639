using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// An opponent that matchmaking found: the defense to attack and the levels it is built with,
	/// as the server sends them.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CloudMatchmakingPlayer
	{
		private const string TAG = "CloudMatchmakingPlayer: ";

		[JsonProperty("gateLevel")]
		private int _GateBuildingLevel;

		[JsonProperty("workshopLevel")]
		private int _WorkshopBuildingLevel;

		//! The opponent's defenses, serialized as the defense grid saves them.
		[JsonProperty("defenses")]
		private string _DefenseGrid;

		//! Emplacement level by emplacement data id.
		[JsonProperty("emplacementLevels")]
		private Dictionary<string, int> _EmplacementLevels = new Dictionary<string, int>();

		public int GateBuildingLevel
		{
			get { return _GateBuildingLevel; }
		}

		public int WorkshopBuildingLevel
		{
			get { return _WorkshopBuildingLevel; }
		}

		public string DefenseGrid
		{
			get { return _DefenseGrid; }
		}

		public Dictionary<string, int> EmplacementLevels
		{
			get { return _EmplacementLevels; }
		}
	}
}
