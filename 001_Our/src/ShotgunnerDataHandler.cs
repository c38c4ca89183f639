/*
 * Holds the shotgunner soldier's 1-based per-level data and its burst fire special ability, which
 * carries a single damage value. The typed wrappers cast the base ability lookups to
 * SpecialAbilityBurstFireData. GetSpecialAbilityUpgradeGUIProperty uses those wrappers to read the
 * burst damage at the previous, current and max levels for the upgrade display.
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
	public class ShotgunnerDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "ShotgunnerDataHandler: ";

		[SerializeField]
		[JsonProperty]
		private List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		private BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeDamageGUIConfig;

		public ShotgunnerDataHandler() : base()
		{
			_SpecialAbilityUpgradeDamageGUIConfig = new BuildingUpgradeGUIProperty.Config();
			_SoldierLevelData = new List<SoldierLevelData>();
		}

		public override string GameDataTypeID
		{
			get { return "Shotgunner"; }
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
			get { return Localisation.Get().GetString("SHOTGUNNER_NAME"); }
		}

		public override BuildingDataHandlerBase BuildingDataHandler
		{
			get { return GameData.Get().ShotgunnerBuildingDataHandler; }
		}

		/// <summary>
		/// Returns the typed row from GetSoldierLevelData, and the conversion to
		/// SoldierLevelDataBase is an implicit upcast.
		/// </summary>
		public override SoldierLevelDataBase GetSoldierLevelDataBase(int level)
		{
			return (GetSoldierLevelData(level));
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

		public SpecialAbilityBurstFireData GetSpecialAbilityDataForLevel(int level)
		{
			return (base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityBurstFireData);
		}

		public SpecialAbilityBurstFireData GetSpecialAbilityDataForMaxLevel()
		{
			return (base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityBurstFireData);
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty guiProperty = new BuildingUpgradeGUIProperty();
			SpecialAbilityBurstFireData previousLevelData;
			SpecialAbilityBurstFireData currentLevelData = GetSpecialAbilityDataForLevel(level);
			SpecialAbilityBurstFireData maxLevelData = GetSpecialAbilityDataForMaxLevel();

			// At level 1, the previous damage comes from a new SpecialAbilityBurstFireData and is
			// 0; at any higher level it comes from the row one below.
			if (level > 1)
			{
				previousLevelData = GetSpecialAbilityDataForLevel(level - 1);
			}
			else
			{
				previousLevelData = new SpecialAbilityBurstFireData();
			}

			guiProperty._Configuration = _SpecialAbilityUpgradeDamageGUIConfig;
			guiProperty._PreviousLevelBaseValue = previousLevelData._Damage;
			guiProperty._CurrentLevelBaseValue = currentLevelData._Damage;
			guiProperty._MaxLevelBaseValue = maxLevelData._Damage;

			return guiProperty;
		}

		[Serializable]
		public class SoldierLevelData : SoldierLevelDataBase
		{
			/// <summary>
			/// Unity loads burst fire data saved under _SpecializationData into this field.
			/// </summary>
			[SerializeField]
			[JsonProperty]
			[TableEditor.ExpandColumn]
			[FormerlySerializedAs("_SpecializationData")]
			public SpecialAbilityBurstFireData _BurstFireData = new SpecialAbilityBurstFireData();

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _BurstFireData; }
			}
		}
	}

	[Serializable]
	public class SpecialAbilityBurstFireData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _Damage;

		/// <summary>
		/// Runs the base modification, then rewrites _Damage in place through the damage modifier.
		/// </summary>
		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			_Damage = modifier._DamageModifier.ModifyValue(_Damage);
		}

		/// <summary>
		/// Copies the three base fields and _Damage, so a field added later must be copied here as
		/// well.
		/// </summary>
		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityBurstFireData copy = new SpecialAbilityBurstFireData();
			copy._Range = _Range;
			copy._Cooldown = _Cooldown;
			copy._CommandPointsCost = _CommandPointsCost;
			copy._Damage = _Damage;
			return copy;
		}
	}
}
