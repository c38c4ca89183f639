/*
 * Holds the machine gunner soldier's per-level tuning data and its taunt special ability. Unity
 * serializes the marked fields, and Newtonsoft.Json writes the members marked with JsonProperty.
 * Level rows sit in a 1-based list whose length is the maximum level, and each row exposes its
 * taunt data through SpecialAbilityDataBase. Typed wrappers cast the base ability lookups to
 * SpecialAbilityTauntAbilityData. GetSpecialAbilityUpgradeGUIProperty uses those wrappers to read
 * the taunt duration at the previous, current and max levels for the upgrade display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Our
{
	/// <summary>
	/// OptIn makes Newtonsoft write only members marked with JsonProperty, so
	/// _SpecialAbilityUpgradeDurationGUIConfig is kept by Unity serialization alone.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class MachineGunnerDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "MachineGunnerDataHandler: ";

		[JsonProperty]
		[SerializeField]
		private List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		private BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeDurationGUIConfig;

		public MachineGunnerDataHandler() : base()
		{
			_SpecialAbilityUpgradeDurationGUIConfig = new BuildingUpgradeGUIProperty.Config();
			_SoldierLevelData = new List<SoldierLevelData>();
		}

		public override string GameDataTypeID
		{
			get { return "MachineGunner"; }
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
			get { return Localisation.Get().GetString("MACHINE_GUNNER_NAME"); }
		}

		public override BuildingDataHandlerBase BuildingDataHandler
		{
			get { return GameData.Get().MachineGunnerBuildingDataHandler; }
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
		/// Returns null if the base lookup yields ability data of another type, and the GUI builder
		/// below then throws when it reads _Duration.
		/// </summary>
		public SpecialAbilityTauntAbilityData GetSpecialAbilityDataForLevel(int level)
		{
			return (base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityTauntAbilityData);
		}

		public SpecialAbilityTauntAbilityData GetSpecialAbilityDataForMaxLevel()
		{
			return (base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityTauntAbilityData);
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty guiProperty = new BuildingUpgradeGUIProperty();
			SpecialAbilityTauntAbilityData previousLevelData;
			SpecialAbilityTauntAbilityData currentLevelData = GetSpecialAbilityDataForLevel(level);
			SpecialAbilityTauntAbilityData maxLevelData = GetSpecialAbilityDataForMaxLevel();

			// Level 1 has no earlier row, so a newly constructed object gives the previous value,
			// which is its _Duration initializer of 5. At level 3, the previous value comes from
			// level 2 and the current value from level 3.
			if (level > 1)
			{
				previousLevelData = GetSpecialAbilityDataForLevel(level - 1);
			}
			else
			{
				previousLevelData = new SpecialAbilityTauntAbilityData();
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
			[SerializeField]
			[JsonProperty]
			[TableEditor.ExpandColumn]
			public SpecialAbilityTauntAbilityData _TauntAbilityData = new SpecialAbilityTauntAbilityData();

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _TauntAbilityData; }
			}
		}
	}

	[Serializable]
	public class SpecialAbilityTauntAbilityData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _Duration = 5f;

		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _SpreadTickDuration = 0.5f;

		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public int _SpreadRange = 3;

		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public int _MaxSecondaryTaunts = 3;

		/// <summary>
		/// Runs the base modification first and then rewrites this object's own fields in place, so
		/// call it on a Copy to leave the stored level data unchanged.
		/// </summary>
		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			_Duration = modifier._DurationModifier.ModifyValue(_Duration);
			_SpreadTickDuration = modifier._DurationModifier.ModifyValue(_SpreadTickDuration);
			_SpreadRange = modifier._DurationModifier.ModifyValue(_SpreadRange);
			_MaxSecondaryTaunts = modifier._DurationModifier.ModifyValue(_MaxSecondaryTaunts);
		}

		/// <summary>
		/// Copies the three base fields and the four taunt fields one by one, so any field added to
		/// either class must also be copied here or copies get its initializer.
		/// </summary>
		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityTauntAbilityData copy = new SpecialAbilityTauntAbilityData();
			copy._Range = _Range;
			copy._Cooldown = _Cooldown;
			copy._CommandPointsCost = _CommandPointsCost;
			copy._Duration = _Duration;
			copy._SpreadTickDuration = _SpreadTickDuration;
			copy._SpreadRange = _SpreadRange;
			copy._MaxSecondaryTaunts = _MaxSecondaryTaunts;
			return copy;
		}
	}
}
