/*
 * Supplies the cannoneer's per-level configuration: a list of level records, each holding a splash
 * damage and an air blast ability record, indexed from level 1. The base handler reaches these
 * records through GetSoldierLevelDataBase and the SpecialAbilityDataBase override. It builds
 * CannoneerProperties through CreateSoldierPropertiesInstance, and those properties copy the
 * splash damage in. GetSpecialAbilityUpgradeGUIProperty gives the upgrade screen the previous,
 * current and maximum air blast travel range for a level.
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
	/// With opt-in JSON serialization only members marked JsonProperty are written, so the GUI
	/// config below is kept by Unity serialization alone and never goes to JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CannoneerDataHandler : SoldierDataHandlerBase
	{
        const string TAG = "CannoneerDataHandler: ";

		#region Soldier Configuration
		// Runtime soldier game settings configurable within editor.

		[SerializeField]
		[JsonProperty]
		List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeMaxTravelRangeGUIConfig;

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			[SerializeField]
			[IncrementedNumberColumn]
			[Tooltip("Soldier splash damage on this level.")]
			[JsonProperty]
			public int _SoldierSplashDamage;

			/// <summary>
			/// FormerlySerializedAs lets Unity data stored under the old field name load into this
			/// field.
			/// </summary>
			[JsonProperty]
			[SerializeField]
			[ExpandColumn]
			[FormerlySerializedAs("_SpecializationData")]
			public SpecialAbilityAirBlastData _AirBlastSpecialAbility = new SpecialAbilityAirBlastData();

			public SoldierLevelData() { }

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _AirBlastSpecialAbility; }
			}
		}
		#endregion Soldier Configuration

		public override string GameDataTypeID { get { return "Cannoneer"; } }

		public override int MaxSoldierLevel
		{
			// The level count is the length of the list, so level N must sit at index N - 1.
			get { return _SoldierLevelData.Count; }
			set { _SoldierLevelData.SetSize(value); }
		}

		public override string SoldierName { get { return Localisation.Get().GetString("CANNONEER_NAME"); } }

		public override BuildingDataHandlerBase BuildingDataHandler { get { return GameData.Get().CannoneerBuildingDataHandler; } }

		public override SoldierLevelDataBase GetSoldierLevelDataBase(int level) { return GetSoldierLevelData(level); }

		/// <summary>
		/// Levels are 1-based, so level 1 reads index 0. Level 0, or a level above MaxSoldierLevel,
		/// makes the List indexer throw.
		/// </summary>
		public SoldierLevelData GetSoldierLevelData(int level) { return _SoldierLevelData[level - 1];  }

		public CannoneerDataHandler() 
		{ 
			_SpecialAbilityUpgradeMaxTravelRangeGUIConfig = new BuildingUpgradeGUIProperty.Config();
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

		protected override SoldierProperties CreateSoldierPropertiesInstance() { return new CannoneerProperties(); }

		public class CannoneerProperties : SoldierProperties
		{
			public float _SplashDamage;

			public CannoneerProperties() { }

			public override void SetValuesFromLevelData(SoldierLevelDataBase levelDataBase)
			{
				base.SetValuesFromLevelData(levelDataBase);

				// A level record of another type leaves _SplashDamage unchanged. The int damage is
				// widened to float.
				var cannoneerLevelData = levelDataBase as SoldierLevelData;
				if (cannoneerLevelData != null)
				{
					_SplashDamage = cannoneerLevelData._SoldierSplashDamage;
				}
			}
		}
        
		public SpecialAbilityAirBlastData GetSpecialAbilityDataForLevel(int level)
		{
			return base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityAirBlastData;
		}

		public SpecialAbilityAirBlastData GetSpecialAbilityDataForMaxLevel()
		{
			return base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityAirBlastData;
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			var result = new BuildingUpgradeGUIProperty();
			
			var currentSpecAbility = GetSpecialAbilityDataForLevel(level);		// current
			var maxSpecAbility = GetSpecialAbilityDataForMaxLevel();			// max

			SpecialAbilityAirBlastData previousSpecAbility;
			// Level 1 has no predecessor, so a new record with _MaxTravelRange 0 stands in as the
			// previous value. Example: ranges 10, 12 and 15 over three levels give previous 10,
			// current 12 and max 15 for level 2.
			if (level > 1)
				previousSpecAbility = GetSpecialAbilityDataForLevel(level - 1);		// previous
			else
				// Create fake value for default/level 1!
				previousSpecAbility = new SpecialAbilityAirBlastData();

			result._Configuration = _SpecialAbilityUpgradeMaxTravelRangeGUIConfig;
			result._PreviousLevelBaseValue = previousSpecAbility._MaxTravelRange;
			result._CurrentLevelBaseValue = currentSpecAbility._MaxTravelRange;
			result._MaxLevelBaseValue = maxSpecAbility._MaxTravelRange;

			return result;
		}
	}
}
