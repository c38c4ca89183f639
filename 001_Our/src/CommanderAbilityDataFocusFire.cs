/*
 * Level table of focus fire: each level adds its duration to the shared cost, recharge and range
 * slots that the base writes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Table data of the focus fire of all soldiers on one target.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class CommanderAbilityDataFocusFire : CommanderAbilityDataBase
	{
		private const string TAG = "CommanderAbilityDataFocusFire: ";

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityProperties : AbilityPropertiesBase
		{
			[JsonProperty, SerializeField] public float _Duration;

			public override void GetPropertyValues( List<PropertyIndicatorWithProgressAndValueChange.Value> values )
			{
				// Range shows the larger of _AbilityRangeX and _AbilityRangeY, so 3 and 5 show 5.
				base.GetPropertyValues( values );

				// Only the duration slot is written here; the damage, splash damage and
				// repaired-hitpoints slots keep their earlier values.
				values[ (int)PropertyType.Duration ] = _Duration;
			}
		}

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityLevelData : AbilityLevelDataBase
		{
			[JsonProperty, SerializeField] public AbilityProperties _AbilityProperties = new AbilityProperties();

			public override AbilityPropertiesBase AbilityProperties { get { return _AbilityProperties; } }
		}

		[JsonProperty, SerializeField] public List<AbilityLevelData> _AbilityLevelData = new List<AbilityLevelData>();

		public override string GameDataID { get { return "FocusFire"; } }

		public override int LevelCount { get { return _AbilityLevelData.Count; } }

		public override AbilityLevelDataBase GetLevelData( int level )
		{
			// A 1-based level maps to index level - 1; with an empty list every level throws.
			return _AbilityLevelData[ level - 1 ];
		}
	}
}
