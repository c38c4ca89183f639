using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Our.TableEditor;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class TurretDataHandlerBase : EmplacementDataHandlerBase
	{
		const string TAG = "TurretDataHandlerBase: ";

		public const int _MinTurrentLevel = 1;

		#region Data storage //------------------------------------------------------------------

		//	calculated properties for current level
		TurretProperties _PlayersTurretProperties;

		//	AI has to decide which unit to kill first. This determines an order in which AI examines
		//	units. First examined units can be killed first. If there are multiple units with the
		//	same value, the closest one is killed first.
		[JsonProperty, SerializeField] public AIData _AIData = new AIData();

		//	How many cells on the grid (horizontally) is the footprint of the turret.
		[SerializeField] public int _GridSizeX = 1;

		//	How many cells on the grid (vertically) is the footprint of the turret.
		[SerializeField] public int _GridSizeY = 1;

		#endregion


		protected abstract TurretBasePropertiesData TurretBaseProperties { get; }



		#region Getters/Setters //---------------------------------------------------------------

		public string TurretName { get { return EmplacementName; } }

		public override void Initialize()
		{
			base.Initialize();
		}

		public int MaxTurretLevel { get { return MaxEmplacementLevel; } }


		public bool IsTurretCreated { get { return IsEmplacementCreated; } }

		/// <summary>
		/// Logs but still returns the stored value, which may be null or stale when the turret is
		/// not created.
		/// </summary>
		public TurretProperties PlayersTurretProperties { get {
				if ( IsTurretCreated == false )
					Debug.LogError( TAG + "Accessing turret data while turret wasn't even created!" );

				return this._PlayersTurretProperties;
			} private set {
				this._PlayersTurretProperties = value;
			} }

		public override EmplacementPropertiesBase PlayersEmplacementProperties { get {
				return PlayersTurretProperties;
			} protected set {
				PlayersTurretProperties = value as TurretProperties;
			} }

		public override EmplacementPropertiesBase GetEmplacementProperties( int level )
		{
			return CalcPropertiesForLevel( level );
		}

		public TurretProperties GetTurretProperties( int level )
		{
			return (TurretProperties)GetEmplacementProperties( level );
		}

		#endregion

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TurretProperties();
		}

		protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
		{
			return new TurretPropertyModifiers();
		}

		protected override void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier )
		{
			TurretProperties playerProperties = emplacementProperties as TurretProperties;
			// Rounds to the nearest whole damage, e.g. 9 * 0.5 = 4.5 becomes 4 under Unity's
			// round-half-to-even.
			playerProperties._Damage = Mathf.RoundToInt( playerProperties._Damage * damageModifier );
		}

		protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase )
		{
			// Base fields are filled first so the turret values below are set on top of them.
			base.UpdateEmplacementProperties( currentLevelDataBase, propertiesBase );

			TurretLevelDataBase turretLevelData = currentLevelDataBase as TurretLevelDataBase;
			TurretProperties turretProperties = propertiesBase as TurretProperties;

			// Only damage varies per level; the fields below are copied from the shared base data
			// for every level.
			turretProperties._Damage = turretLevelData._Damage;

			//	kind of a bodge
			turretProperties._DamageOverDistance     = TurretBaseProperties._DamageOverDistance.Clone();
			// The falloff table is cloned so each properties instance has its own list,
			// independent of the base data.
			turretProperties._RequiredPowerLevel     = TurretBaseProperties._RequiredPowerLevel;
			turretProperties._RetargetingIntervalSeconds = TurretBaseProperties._RetargetingIntervalSeconds;
			turretProperties._CoverReductionEffectiveness = TurretBaseProperties._CoverReductionEffectiveness;
		}

		#region Subclasses //--------------------------------------------------------------------

		/// <summary>
		/// For each possible level, there is one class instance which contains data for each level - for 
		/// example, the propertie differ between one level and another. On each level change, current
		/// class instance of level data is the one being used to update all properties.
		/// </summary>
		[Serializable, TableEditorRowLevelData]
		public class TurretLevelDataBase : EmplacementLevelDataBase
		{
			//	FIVE data sets - one set for each, level 0-4
			[TooltipAttribute( "Turret damage on this level." )]
			[JsonProperty, SerializeField, IncrementedNumberColumn]
			public int _Damage;
		}

		[Serializable]
		public class TurretBasePropertiesData
		{
			//	This is what creates the animation speed a-la "low/med/high" attack when in gui
			[TooltipAttribute( "Will not be implemented, attack speed is mostly animation-based and there should be only \"low/med/high\" gui label." )]
			[JsonProperty, SerializeField] public int _AttackSpeed = 1;

			//	how much "power" is required for this turret to be working
			[TooltipAttribute( "Required power level to operate." )]
			[JsonProperty, SerializeField] public int _RequiredPowerLevel = 10;

			//	decreased by damage at certain distance
			[JsonProperty, SerializeField] public DamageOverDistanceList _DamageOverDistance = new DamageOverDistanceList();

			//	interval to retarget
			[TooltipAttribute( "How fast turret finds a new target." )]
			[JsonProperty, SerializeField] public float _RetargetingIntervalSeconds = 5.0f;

			//	how much are covers harmed
			[JsonProperty, SerializeField] public float _CoverReductionEffectiveness = 1.0f;
		}


		[Serializable]
		public class AIData
		{
			//	how much delay until we try to attack something (after we are in attack range) again
			[JsonProperty, SerializeField, RangeLimitsAttribute( 0, 10 )] public FloatRange _IdleTimeToEnterCombat = new FloatRange( 1, 2 );

			//	how much delay until we try to attack something (after we are in attack range) again
			[JsonProperty, SerializeField, RangeLimitsAttribute( 0, 10 )] public FloatRange _IdleTimeToLeaveCombat = new FloatRange( 1, 2 );

			//	how much delay until we try to attack something (after we are in attack range) again
			[JsonProperty, SerializeField, RangeLimitsAttribute( 0, 10 )] public FloatRange _IdleTimeToNextShoot = new FloatRange( 1, 2 );
		}

		[Serializable]
		public class TurretPropertyModifiers : EmplacementPropertyModifiersBase
		{
			[JsonProperty, SerializeField] public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

			/// <summary>
			/// Expects the other object to be a TurretPropertyModifiers; any other type makes the
			/// cast null and the damage combine throws.
			/// </summary>
			public override void Combine( EmplacementPropertyModifiersBase otherPropertiesModifiersBase )
			{
				base.Combine( otherPropertiesModifiersBase );

				TurretPropertyModifiers other = otherPropertiesModifiersBase as TurretPropertyModifiers;
				this._DamageModifier.Combine( other._DamageModifier );
			}

			public override void ModifyEmplacementProperties( EmplacementPropertiesBase propertiesBase )
			{
				base.ModifyEmplacementProperties( propertiesBase );

				TurretProperties emplacementProperties = propertiesBase as TurretProperties;
				// Only damage is modified here; range, power and retargeting values stay as copied
				// from the base data.
				emplacementProperties._Damage = this._DamageModifier.ModifyValue( emplacementProperties._Damage );
			}
		}

		public class TurretProperties : EmplacementPropertiesBase
		{
			public int _Damage;
			public DamageOverDistanceList _DamageOverDistance;
			public int _RequiredPowerLevel;
			public float _RetargetingIntervalSeconds;
			public float _CoverReductionEffectiveness = 1; // coverEffectiveness

			/// <summary>
			/// Range is the last distance in the falloff table, e.g. MinRange 1 with four entries
			/// gives 4.
			/// </summary>
			public int MaxRange { get { return _DamageOverDistance.MaxRange; } }

			public override void GetPropertyValues( List<float> values )
			{
				base.GetPropertyValues( values );

				//	fields in here should be same 1:1 as indices in EmplacementPropertyType !!!!!!!!
				values[(int)EmplacementProperty.DAMAGE       ] = _Damage;
				// The values list must already be sized to cover every index written here.
				values[(int)EmplacementProperty.REQUIRED_POWER] = _RequiredPowerLevel;

				//	same
				values[(int)EmplacementProperty.RANGE                    ] = MaxRange;
				// Cover reduction effectiveness is not written to the values list.
				values[(int)EmplacementProperty.RETARGETING_INTERVAL_SEC ] = _RetargetingIntervalSeconds;
			}

			/// <summary>
			/// Out-of-range distances give zero damage, e.g. 20 damage at multiplier 0.5 gives 10.
			/// </summary>
			public float CalcDamageOverDistance( int distance )
			{
				//	expected damage at distance
				return _Damage * _DamageOverDistance[distance];
			}
		}

		#endregion
	}
}
