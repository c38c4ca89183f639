/*
 * Holds the rifleman soldier's 1-based per-level data and its explosive grenade special ability,
 * which has direct damage and splash damage values. The handler casts the base ability lookups to
 * SpecialAbilityExplosiveGrenadeData. It builds the upgrade display from the grenade's damage at
 * the previous, current and max levels. The damage GUI config it uses is serialized by Unity only,
 * because with OptIn it lacks the JsonProperty mark Newtonsoft needs.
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
	public class RiflemanDataHandler : SoldierDataHandlerBase
	{
		private const string TAG = "RiflemanDataHandler: ";

		[SerializeField]
		[JsonProperty]
		private List<SoldierLevelData> _SoldierLevelData;

		[SerializeField]
		private BuildingUpgradeGUIProperty.Config _SpecialAbilityUpgradeDamageGUIConfig;

		public RiflemanDataHandler() : base()
		{
			_SpecialAbilityUpgradeDamageGUIConfig = new BuildingUpgradeGUIProperty.Config();
			_SoldierLevelData = new List<SoldierLevelData>();
		}

		public override string GameDataTypeID
		{
			get { return "Rifleman"; }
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
			get { return Localisation.Get().GetString("RIFLEMAN_NAME"); }
		}

		public override BuildingDataHandlerBase BuildingDataHandler
		{
			get { return GameData.Get().RiflemanBuildingDataHandler; }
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
		/// below then throws when it reads _Damage.
		/// </summary>
		public SpecialAbilityExplosiveGrenadeData GetSpecialAbilityDataForLevel(int level)
		{
			return (base.GetSpecialAbilityDataForLevel(level) as SpecialAbilityExplosiveGrenadeData);
		}

		public SpecialAbilityExplosiveGrenadeData GetSpecialAbilityDataForMaxLevel()
		{
			return (base.GetSpecialAbilityDataForMaxLevel() as SpecialAbilityExplosiveGrenadeData);
		}

		public override BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty(int level)
		{
			BuildingUpgradeGUIProperty guiProperty = new BuildingUpgradeGUIProperty();
			SpecialAbilityExplosiveGrenadeData previousLevelData;
			SpecialAbilityExplosiveGrenadeData currentLevelData = GetSpecialAbilityDataForLevel(level);
			SpecialAbilityExplosiveGrenadeData maxLevelData = GetSpecialAbilityDataForMaxLevel();

			// At level 1, the previous damage comes from a new SpecialAbilityExplosiveGrenadeData
			// and is 0. At level 2, level 1's damage is the previous value and level 2's damage is
			// the current value.
			if (level > 1)
			{
				previousLevelData = GetSpecialAbilityDataForLevel(level - 1);
			}
			else
			{
				previousLevelData = new SpecialAbilityExplosiveGrenadeData();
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
			/// Unity loads grenade data saved under _SpecializationData into this field.
			/// </summary>
			[SerializeField]
			[JsonProperty]
			[TableEditor.ExpandColumn]
			[FormerlySerializedAs("_SpecializationData")]
			public SpecialAbilityExplosiveGrenadeData _ExplosiveGrenadeSpecialAbility = new SpecialAbilityExplosiveGrenadeData();

			public override SpecialAbilityDataBase SpecialAbilityDataBase
			{
				get { return _ExplosiveGrenadeSpecialAbility; }
			}
		}
	}

	[Serializable]
	public class SpecialAbilityExplosiveGrenadeData : SoldierDataHandlerBase.SpecialAbilityDataBase
	{
		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _Damage;

		[SerializeField]
		[JsonProperty]
		[TableEditor.IncrementedNumberColumn]
		public float _SplashDamage;

		/// <summary>
		/// Applies the base modification, then passes damage and splash damage each through its own
		/// modifier, changing this object in place.
		/// </summary>
		public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
		{
			base.Modify(modifier);
			_Damage = modifier._DamageModifier.ModifyValue(_Damage);
			_SplashDamage = modifier._SplashDamageModifier.ModifyValue(_SplashDamage);
		}

		/// <summary>
		/// Copies the three base fields and both grenade fields, so any new field must be added
		/// here or copies drop its value.
		/// </summary>
		public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
		{
			SpecialAbilityExplosiveGrenadeData copy = new SpecialAbilityExplosiveGrenadeData();
			copy._Range = _Range;
			copy._Cooldown = _Cooldown;
			copy._CommandPointsCost = _CommandPointsCost;
			copy._Damage = _Damage;
			copy._SplashDamage = _SplashDamage;
			return copy;
		}
	}
}
