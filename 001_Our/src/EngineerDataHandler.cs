/*
 * Supplies the engineer's per-level configuration, where each level record carries a static shock
 * ability record, indexed from level 1. The base handler reads the records through
 * GetSoldierLevelDataBase and the SpecialAbilityDataBase override.
 * GetSpecialAbilityUpgradeGUIProperty gives the upgrade screen the previous, current and maximum
 * static shock duration for a level.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
	/// <summary>
	/// Opt-in JSON means only the level list is written to JSON; the GUI config is kept by Unity
	/// serialization alone.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class EngineerDataHandler : SoldierDataHandlerBase
	{
        const string TAG = "EngineerDataHandler: ";

		#region Soldier Configuration
		// Runtime soldier game settings configurable within editor.
		[JsonProperty]
		[SerializeField]
		List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeDurationGUIConfig;

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			[JsonProperty]
			[SerializeField]
			[ExpandColumn]
			[FormerlySerializedAs("_SpecializationData")]
			public SpecialAbilityStaticShockData _StaticShockAbilityData = new SpecialAbilityStaticShockData();

			public SoldierLevelData() { }

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _StaticShockAbilityData; }
			}
		}
		#endregion Soldier Configuration

		public override string GameDataTypeID { get { return "Engineer"; } }

		public override int MaxSoldierLevel
		{
			get { return _SoldierLevelData.Count; }
			set { _SoldierLevelData.SetSize(value); }
		}

		public override string SoldierName { get { return Localisation.Get().GetString("ENGINEER_NAME"); } }

		public override BuildingDataHandlerBase BuildingDataHandler { get { return GameData.Get().EngineerBuildingDataHandler; } }

		public override SoldierLevelDataBase GetSoldierLevelDataBase(int level) { return GetSoldierLevelData(level); }

		/// <summary>
		/// Level 1 maps to index 0. Level 0, or a level above MaxSoldierLevel, makes the List
		/// indexer throw.
		/// </summary>
		public SoldierLevelData GetSoldierLevelData(int level) { return _SoldierLevelData[level - 1]; }

		public EngineerDataHandler() 
		{
			// Both members are created here, so a handler built in code starts with an empty level
			// list rather than null.
			_SpecialAbilityUpgradeDurationGUIConfig = new BuildingUpgradeGUIProperty.Config();

			_SoldierLevelData = new List<SoldierLevelData>(); 
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();
		}

		public SpecialAbilityStaticShockData GetSpecialAbilityDataForLevel(int level)
		{
			// The as cast yields null if the base returns a record of another type.
			return base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityStaticShockData;
		}

		public SpecialAbilityStaticShockData GetSpecialAbilityDataForMaxLevel()
		{
			return base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityStaticShockData;
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			var result = new BuildingUpgradeGUIProperty();

			var currentSpecAbility = GetSpecialAbilityDataForLevel(level);		// current
			var maxSpecAbility = GetSpecialAbilityDataForMaxLevel();			// max

			SpecialAbilityStaticShockData previousSpecAbility;
			// Level 1 has no earlier record, so a fresh one with _Duration 0 acts as the previous
			// value. Example: durations 3, 4 and 6 give previous 0, current 3 and max 6 for level
			// 1.
			if (level > 1)
				previousSpecAbility = GetSpecialAbilityDataForLevel(level - 1);		// previous
			else
				// Create fake value for default/level 1!
				previousSpecAbility = new SpecialAbilityStaticShockData();

			result._Configuration = _SpecialAbilityUpgradeDurationGUIConfig;
			result._PreviousLevelBaseValue = previousSpecAbility._Duration;
			result._CurrentLevelBaseValue = currentSpecAbility._Duration;
			result._MaxLevelBaseValue = maxSpecAbility._Duration;

			return result;
		}
	}
}
