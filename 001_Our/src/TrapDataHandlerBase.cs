using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Our.TableEditor;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class TrapDataHandlerBase : EmplacementDataHandlerBase
	{
		const string TAG = "TrapDataHandlerBase: ";

		public const int _MinTrapLevel = 1;

		#region Data storage //------------------------------------------------------------------

		//	calculated properties for current level
		TrapProperties _PlayersTrapProperties;

		//	AI has to decide which unit to kill first. This determines an order in which AI examines
		//	units. First examined units can be killed first. If there are multiple units with the
		//	same value, the closest one is killed first.
		[SerializeField, JsonProperty] public AIData _AIData = new AIData();

		//	How many cells on the grid (horizontally) is the footprint of the trap.
		[SerializeField] public int _GridSizeX = 1;

		//	How many cells on the grid (vertically) is the footprint of the trap.
		[SerializeField] public int _GridSizeY = 1;

		#endregion

		#region Getters/Setters //---------------------------------------------------------------

		public string TrapName { get { return EmplacementName; } }

		public override void Initialize()
		{
			base.Initialize();
		}

		public int MaxTrapLevel { get { return MaxEmplacementLevel; } }


		public bool IsTrapCreated { get { return IsEmplacementCreated; } }

		/// <summary>
		/// Logs but still returns the stored value, which may be null or stale when the trap is not
		/// created.
		/// </summary>
		public TrapProperties PlayersTrapProperties { get {
				if ( IsTrapCreated == false )
					Debug.LogError( TAG + "Accessing trap data while trap wasn't even created!" );

				return this._PlayersTrapProperties;
			} private set {
				this._PlayersTrapProperties = value;
			} }

		public override EmplacementPropertiesBase PlayersEmplacementProperties { get {
				return PlayersTrapProperties;
			} protected set {
				// The as cast stores null if a non-trap properties object is passed.
				PlayersTrapProperties = value as TrapProperties;
			} }


		public override EmplacementPropertiesBase GetEmplacementProperties( int level )
		{
			// Recomputed on each call rather than read from the cached current-level properties.
			return CalcPropertiesForLevel( level );
		}

		public TrapProperties GetTrapProperties( int level )
		{
			return (TrapProperties)GetEmplacementProperties( level );
		}

		#endregion

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TrapProperties();
		}

		protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
		{
			return new TrapPropertyModifiers();
		}

		protected override void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier )
		{
			TrapProperties trapProperties = emplacementProperties as TrapProperties;
			// Rounds to the nearest whole damage, e.g. 7 * 1.5 = 10.5 becomes 10 under Unity's
			// round-half-to-even.
			trapProperties._Damage = Mathf.RoundToInt( trapProperties._Damage * damageModifier );
		}

		protected override void UpdateEmplacementProperties( EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase )
		{
			// Base fields are filled first so the trap damage below is set on top of them.
			base.UpdateEmplacementProperties( currentLevelDataBase, propertiesBase );

			TrapLevelDataBase trapLevelData = currentLevelDataBase as TrapLevelDataBase;
			TrapProperties trapProperties = propertiesBase as TrapProperties;

			// Damage comes from the level row; modifiers are applied afterwards by the modifier
			// classes.
			trapProperties._Damage = trapLevelData._Damage;
		}

		#region Subclasses //--------------------------------------------------------------------

		/// <summary>
		/// For each possible level, there is one class instance which contains data for each level - for 
		/// example, the propertie differ between one level and another. On each level change, current
		/// class instance of level data is the one being used to update all properties.
		/// </summary>
		[Serializable, TableEditorRowLevelData]
		public class TrapLevelDataBase : EmplacementLevelDataBase
		{
			//	FIVE data sets - one set for each, level 0-4
			[TooltipAttribute( "Trap damage on this level." )]
			[JsonProperty, SerializeField, IncrementedNumberColumn]
			public int _Damage;

		}

		[Serializable]
		public class TrapBasePropertiesData
		{
		}


		[Serializable]
		public class AIData
		{
		}

		[Serializable]
		public class TrapPropertyModifiers : EmplacementPropertyModifiersBase
		{
			[JsonProperty, SerializeField] public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

			/// <summary>
			/// Expects the other object to be a TrapPropertyModifiers; any other type makes the
			/// cast null and the damage combine throws.
			/// </summary>
			public override void Combine( EmplacementPropertyModifiersBase otherPropertiesModifiersBase )
			{
				base.Combine( otherPropertiesModifiersBase );

				TrapPropertyModifiers other = otherPropertiesModifiersBase as TrapPropertyModifiers;
				this._DamageModifier.Combine( other._DamageModifier );
			}

			public override void ModifyEmplacementProperties( EmplacementPropertiesBase propertiesBase )
			{
				base.ModifyEmplacementProperties( propertiesBase );

				TrapProperties emplacementProperties = propertiesBase as TrapProperties;
				// Runs after the base modifiers, so damage is adjusted last.
				emplacementProperties._Damage = this._DamageModifier.ModifyValue( emplacementProperties._Damage );
			}
		}

		public class TrapProperties : EmplacementPropertiesBase
		{
			//	generis fallback value
			public int _Damage;

			public override void GetPropertyValues( List<float> values )
			{
				base.GetPropertyValues( values );

				// The values list must already be sized to cover the DAMAGE index.
				values[(int) EmplacementProperty.DAMAGE] = _Damage;
			}
		}

		#endregion
	}
}
