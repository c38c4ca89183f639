using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Table data of one commander ability: its levels, each unlocked by an arsenal building level,
	/// with the ability's properties on that level.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class CommanderAbilityDataBase
	{
		private const string TAG = "CommanderAbilityDataBase: ";

		/// <summary>
		/// Slots of the value list that GetPropertyValues fills.
		/// </summary>
		public enum PropertyType
		{
			CommandPointsCost,
			RechargeTime,
			Range,
			Damage,
			SplashDamage,
			Duration,
			RepairedHitpoints,
		}

		public static readonly int _PropertyTypesCount = Enum.GetValues( typeof( PropertyType ) ).Length;

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class AbilityPropertiesBase
		{
			[JsonProperty, SerializeField] public int _CommandPointsCost;
			[JsonProperty, SerializeField] public float _RechargeTime;
			[JsonProperty, SerializeField] public int _AbilityRangeX;
			[JsonProperty, SerializeField] public int _AbilityRangeY;

			/// <summary>
			/// Writes the values by PropertyType index; the list holds _PropertyTypesCount entries.
			/// </summary>
			public virtual void GetPropertyValues( List<PropertyIndicatorWithProgressAndValueChange.Value> values )
			{
				values[ (int)PropertyType.CommandPointsCost ] = _CommandPointsCost;
				values[ (int)PropertyType.RechargeTime ] = _RechargeTime;
				values[ (int)PropertyType.Range ] = Mathf.Max( _AbilityRangeX, _AbilityRangeY );
			}
		}

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public abstract class AbilityLevelDataBase
		{
			// The arsenal building level from which the ability has this level.
			[JsonProperty, SerializeField] public int _RequiredArsenalBuildingLevel;

			// Commander experience for reaching this level.
			[JsonProperty, SerializeField] public int _ProvidedExperience;

			public abstract AbilityPropertiesBase AbilityProperties { get; }
		}

		/// <summary>
		/// The ability's key, matching its handler's CommanderAbilityGameDataID.
		/// </summary>
		public abstract string GameDataID { get; }

		public abstract int LevelCount { get; }

		/// <summary>
		/// Levels are 1-based.
		/// </summary>
		public abstract AbilityLevelDataBase GetLevelData( int level );
	}
}
