/*
 * Defines the medic soldier's per-level data: healing per tick, the delay between ticks, and the
 * coffee shock special ability. Like the other soldier handlers, it keeps 1-based level rows and
 * casts the base ability lookups to its own ability type. It also overrides the soldier properties
 * factory so that the base builds MedicSoldierProperties. SetValuesFromLevelData fills those
 * properties' healing values from a level row. MedicSoldierPropertiesModifiers can then combine
 * with other modifiers and adjust the healing values alongside the base soldier fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class MedicDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "MedicDataHandler: ";

		[SerializeField]
		[JsonProperty]
		private List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		private BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeDurationGUIConfig;

		public MedicDataHandler() : base()
		{
			_SpecialAbilityUpgradeDurationGUIConfig = new BuildingUpgradeGUIProperty.Config();
			_SoldierLevelData = new List<SoldierLevelData>();
		}

		public override string GameDataTypeID
		{
			get { return "Medic"; }
		}

		/// <summary>
		/// The level count is the length of the level list, and the setter passes the new count to
		/// SetSize on that list.
		/// </summary>
		public override int MaxSoldierLevel
		{
			get { return _SoldierLevelData.Count; }
			set
			{
				_SoldierLevelData.SetSize(value);
			}
		}

		public override string SoldierName
		{
			get { return Localisation.Get().GetString("MEDIC_NAME"); }
		}

		public override BuildingDataHandlerBase BuildingDataHandler
		{
			get { return GameData.Get().MedicBuildingDataHandler; }
		}

		public override SoldierLevelDataBase GetSoldierLevelDataBase(int level)
		{
			return ((SoldierLevelDataBase)GetSoldierLevelData(level));
		}

		/// <summary>
		/// Levels are 1-based: level 1 reads index 0, and level 0 or any level above
		/// MaxSoldierLevel throws ArgumentOutOfRangeException.
		/// </summary>
		public SoldierLevelData GetSoldierLevelData(int level)
		{
			return (_SoldierLevelData[level - 1]);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();
		}

		/// <summary>
		/// Returns null whenever CurrentSoldierProperties is not a MedicSoldierProperties, which is
		/// the type the factory below produces.
		/// </summary>
		public MedicSoldierProperties CurrentMedicSoldierProperties
		{
			get { return CurrentSoldierProperties as MedicSoldierProperties; }
		}

		protected override SoldierProperties CreateSoldierPropertiesInstance()
		{
			return new MedicSoldierProperties();
		}

		public SpecialAbilityCoffeeShockData GetSpecialAbilityDataForLevel(int level)
		{
			return (base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityCoffeeShockData);
		}

		public SpecialAbilityCoffeeShockData GetSpecialAbilityDataForMaxLevel()
		{
			return (base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityCoffeeShockData);
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty guiProperty = new BuildingUpgradeGUIProperty();
			SpecialAbilityCoffeeShockData previousLevelData;
			SpecialAbilityCoffeeShockData currentLevelData = GetSpecialAbilityDataForLevel(level);
			SpecialAbilityCoffeeShockData maxLevelData = GetSpecialAbilityDataForMaxLevel();

			// At level 1, a new SpecialAbilityCoffeeShockData gives the previous value. Its
			// _Duration has no initializer, so the display shows 0 as the previous value.
			if (level > 1)
			{
				previousLevelData = GetSpecialAbilityDataForLevel(level - 1);
			}
			else
			{
				previousLevelData = new SpecialAbilityCoffeeShockData();
			}

			guiProperty._Configuration = _SpecialAbilityUpgradeDurationGUIConfig;
			guiProperty._PreviousLevelBaseValue = previousLevelData._Duration;
			guiProperty._CurrentLevelBaseValue = currentLevelData._Duration;
			guiProperty._MaxLevelBaseValue = maxLevelData._Duration;

			return guiProperty;
		}

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			/// <summary>
			/// FormerlySerializedAs lets Unity load values saved under _HealingPerSecond into this
			/// field.
			/// </summary>
			[FormerlySerializedAs("_HealingPerSecond")]
			[SerializeField]
			[JsonProperty]
			public int _HealingPerTick;

			/// <summary>
			/// Marked as seconds for the editor; MedicSoldierProperties copies this value into
			/// _HealingTickDelaySecs.
			/// </summary>
			[TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds)]
			[SerializeField]
			[JsonProperty]
			public int _HealingTickDelay;

			[SerializeField]
			[JsonProperty]
			[TableEditor.ExpandColumn]
			public SpecialAbilityCoffeeShockData _CoffeeShockAbilityData = new SpecialAbilityCoffeeShockData();

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _CoffeeShockAbilityData; }
			}
		}

		[Serializable]
		public class MedicSoldierPropertiesModifiers : SoldierPropertiesModifiers
		{
			/// <summary>
			/// Unity loads values saved under _HealingPerSecondModifier into this field.
			/// </summary>
			[FormerlySerializedAs("_HealingPerSecondModifier")]
			[SerializeField]
			public GameDataPropertyModifier _HealingPerTickModifier = new GameDataPropertyModifier();

			[SerializeField]
			public GameDataPropertyModifier _HealingTickDelayModifier = new GameDataPropertyModifier();

			/// <summary>
			/// The base fields are combined in every case. The healing modifiers are combined only
			/// when the other object is also a MedicSoldierPropertiesModifiers; otherwise they keep
			/// their current values.
			/// </summary>
			public override void Combine(SoldierPropertiesModifiers otherSoldierPropertiersModifiersBase)
			{
				base.Combine(otherSoldierPropertiersModifiersBase);
				MedicSoldierPropertiesModifiers otherSoldierPropertiersModifiers =
						otherSoldierPropertiersModifiersBase as MedicSoldierPropertiesModifiers;
				if (otherSoldierPropertiersModifiers != null)
				{
					_HealingPerTickModifier.Combine(otherSoldierPropertiersModifiers._HealingPerTickModifier);
					_HealingTickDelayModifier.Combine(otherSoldierPropertiersModifiers._HealingTickDelayModifier);
				}
			}

			/// <summary>
			/// The properties must be a MedicSoldierProperties, because for any other type the
			/// as-cast gives null and the healing lines throw NullReferenceException. The base
			/// changes are applied before the healing ones.
			/// </summary>
			public override void ModifySoldierProperties(ref SoldierProperties propertiesBase)
			{
				base.ModifySoldierProperties(ref propertiesBase);

				MedicSoldierProperties properties = propertiesBase as MedicSoldierProperties;

				properties._HealingPerTick = _HealingPerTickModifier.ModifyValue(properties._HealingPerTick);
				properties._HealingTickDelaySecs = _HealingTickDelayModifier.ModifyValue(properties._HealingTickDelaySecs);
			}
		}

		public class MedicSoldierProperties : SoldierProperties
		{
			public int _HealingPerTick;
			public int _HealingTickDelaySecs;

			/// <summary>
			/// If the level data is not a medic row, healing is reset to 0 per tick with a delay of
			/// 1 second, and earlier values are not kept.
			/// </summary>
			public override void SetValuesFromLevelData(SoldierLevelDataBase levelDataBase)
			{
				base.SetValuesFromLevelData(levelDataBase);

				SoldierLevelData soldierLevelData = levelDataBase as SoldierLevelData;
				if (soldierLevelData != null)
				{
					_HealingPerTick = soldierLevelData._HealingPerTick;
					_HealingTickDelaySecs = soldierLevelData._HealingTickDelay;
				}
				else
				{
					_HealingPerTick = 0;
					_HealingTickDelaySecs = 1;
				}
			}
		}
	}

	[Serializable]
	public class SpecialAbilityCoffeeShockData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _Duration;

		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _DamageReductionCoefficient;

		/// <summary>
		/// Runs the base modification, then adjusts duration and damage reduction in place, each
		/// with its own modifier.
		/// </summary>
		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			_Duration = modifier._DurationModifier.ModifyValue(_Duration);

			_DamageReductionCoefficient = modifier._DamageReductionModifier.ModifyValue(_DamageReductionCoefficient);
		}

		/// <summary>
		/// Copies the three base fields and both coffee shock fields, so a new field needs a
		/// matching line here or copies lose its value.
		/// </summary>
		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityCoffeeShockData copy = new SpecialAbilityCoffeeShockData();
			copy._Range = _Range;
			copy._Cooldown = _Cooldown;
			copy._CommandPointsCost = _CommandPointsCost;
			copy._Duration = _Duration;
			copy._DamageReductionCoefficient = _DamageReductionCoefficient;
			return copy;
		}
	}
}
