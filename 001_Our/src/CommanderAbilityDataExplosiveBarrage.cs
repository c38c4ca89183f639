/*
 * Level table of the explosive barrage: each level adds bomb damage and splash damage to the
 * shared cost, recharge and range slots, and the list's order is the level order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Table data of the bombs of the explosive barrage.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class CommanderAbilityDataExplosiveBarrage : CommanderAbilityDataBase
	{
		private const string TAG = "CommanderAbilityDataExplosiveBarrage: ";

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityProperties : AbilityPropertiesBase
		{
			[JsonProperty, SerializeField] public float _Damage;
			/// <summary>
			/// Splash damage as a fraction of _Damage.
			/// </summary>
			[JsonProperty, SerializeField] public float _RelativeSplashDamage;

			public override void GetPropertyValues( List<PropertyIndicatorWithProgressAndValueChange.Value> values )
			{
				// The base fills cost, recharge and range first; slots this class leaves alone
				// keep what the list held.
				base.GetPropertyValues( values );

				values[ (int)PropertyType.Damage ] = _Damage;
				// For example, _Damage 100 and _RelativeSplashDamage 0.25 show a splash damage of
				// 25.
				values[ (int)PropertyType.SplashDamage ] = _Damage * _RelativeSplashDamage;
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

		public override string GameDataID { get { return "ExplosiveBarrage"; } }

		public override int LevelCount { get { return _AbilityLevelData.Count; } }

		public override AbilityLevelDataBase GetLevelData( int level )
		{
			// Level 1 is index 0; level 0 or a level above LevelCount throws from the list
			// indexer.
			return _AbilityLevelData[ level - 1 ];
		}
	}
}
