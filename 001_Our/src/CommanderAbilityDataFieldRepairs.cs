/*
 * Level table of the field repairs: beyond the shared cost, recharge and range slots that the base
 * writes, each level adds only the repaired-hitpoints slot, and the list's order is the level
 * order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Table data of the field repairs of covers and emplacements.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class CommanderAbilityDataFieldRepairs : CommanderAbilityDataBase
	{
		private const string TAG = "CommanderAbilityDataFieldRepairs: ";

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityProperties : AbilityPropertiesBase
		{
			[JsonProperty, SerializeField] public float _AmountOfRepairedHitpoints;

			public override void GetPropertyValues( List<PropertyIndicatorWithProgressAndValueChange.Value> values )
			{
				base.GetPropertyValues( values );

				// The damage, splash damage and duration slots stay as the list held them.
				values[ (int)PropertyType.RepairedHitpoints ] = _AmountOfRepairedHitpoints;
			}
		}

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityLevelData : AbilityLevelDataBase
		{
			[JsonProperty, SerializeField] public AbilityProperties _AbilityProperties = new AbilityProperties();

			public override AbilityPropertiesBase AbilityProperties { get { return _AbilityProperties; } }
		}

		/// <summary>
		/// Entry order is level order, and the entry count is LevelCount.
		/// </summary>
		[JsonProperty, SerializeField] public List<AbilityLevelData> _AbilityLevelData = new List<AbilityLevelData>();

		public override string GameDataID { get { return "FieldRepairs"; } }

		public override int LevelCount { get { return _AbilityLevelData.Count; } }

		public override AbilityLevelDataBase GetLevelData( int level )
		{
			// Level n reads index n - 1, so level 1 is the first entry; a level outside 1 to
			// LevelCount throws.
			return _AbilityLevelData[ level - 1 ];
		}
	}
}
