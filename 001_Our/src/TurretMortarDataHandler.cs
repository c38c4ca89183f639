/*
 * Keeps the mortar turret's base properties and per-level data, and adds projectile travel speed
 * and a splash damage coefficient to the generic turret values. UpdateEmplacementProperties copies
 * both values from the chosen level entry into a MortarProperties object. MortarPropertyModifiers
 * merges matching modifiers and applies the merged pair to those values. GetPropertyValues writes
 * the travel speed into slot 5 and the coefficient into slot 10 of a list that the caller
 * supplies.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	public class TurretMortarDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretMortarDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

		/// <summary>
		/// Entries are stored in level order: entry 0 is level 1, and the count is the highest
		/// level.
		/// </summary>
		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		private List<MortarLevelData> _TurretLevelData = new List<MortarLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class MortarLevelData : TurretLevelDataBase
		{
			[SerializeField]
			[Newtonsoft.Json.JsonProperty]
			public float _ProjectileTravelSpeed;

			[SerializeField]
			[Newtonsoft.Json.JsonProperty]
			public float _SplashDamageCoefficient;
		}

		/// <summary>
		/// Adds one modifier for each mortar-specific value on top of the shared turret modifiers.
		/// </summary>
		[System.Serializable]
		public class MortarPropertyModifiers : TurretPropertyModifiers
		{
			[SerializeField]
			[Newtonsoft.Json.JsonProperty]
			public GameDataPropertyModifier _ProjectileTravelSpeed = new GameDataPropertyModifier();

			/// <summary>
			/// Merged in Combine and applied in ModifyEmplacementProperties in the same way as the
			/// travel-speed modifier.
			/// </summary>
			public GameDataPropertyModifier _SplashDamageCoefficient = new GameDataPropertyModifier();

			/// <summary>
			/// When the other modifier is not a MortarPropertyModifiers, only its base turret part
			/// is merged and both mortar modifiers stay as they were.
			/// </summary>
			public override void Combine(EmplacementDataHandlerBase.EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
			{
				base.Combine(otherPropertiesModifiersBase);

				var mortarPropertyModifiers = otherPropertiesModifiersBase as MortarPropertyModifiers;

				if(mortarPropertyModifiers != null)
				{
					_ProjectileTravelSpeed
						.Combine(mortarPropertyModifiers._ProjectileTravelSpeed);

					_SplashDamageCoefficient
						.Combine(mortarPropertyModifiers._SplashDamageCoefficient);

				}

			}

			/// <summary>
			/// Expects a MortarProperties argument, or the as cast yields null and the first
			/// assignment throws. The base turret modifications run first.
			/// </summary>
			public override void ModifyEmplacementProperties(EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
			{
				base.ModifyEmplacementProperties (propertiesBase);

				var mortarPropertiesBase = propertiesBase as MortarProperties;

				// Each mortar value is scaled by its own modifier.
				mortarPropertiesBase._ProjectileTravelSpeed = _ProjectileTravelSpeed
					.ModifyValue(mortarPropertiesBase._ProjectileTravelSpeed);

				mortarPropertiesBase._SplashDamageCoefficient = _SplashDamageCoefficient
					.ModifyValue(mortarPropertiesBase._SplashDamageCoefficient);
			}
		}

		public class MortarProperties : TurretProperties
		{
			public float _ProjectileTravelSpeed;
			public float _SplashDamageCoefficient;

			/// <summary>
			/// The base values are written first, and then slots 5 and 10 are overwritten. The list
			/// must already hold at least eleven entries, or the indexer throws.
			/// </summary>
			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues (values);
				values[5] = _ProjectileTravelSpeed;
				values[10] = _SplashDamageCoefficient;
			}
		}

		/*** PUBLIC METHODS ************************************************/

		public TurretMortarDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TurretMortar";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TURRET_MORTAR_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TURRET_MORTAR_DESCRIPTION");
			}
		}


		public override void Initialize()
		{
			base.Initialize ();
		}

		protected override TurretBasePropertiesData TurretBaseProperties
		{
			get
			{
				return _TurretBaseProperties;
			}
		}

		public override int MaxEmplacementLevel
		{
			get { return _TurretLevelData.Count; }
		}

		/// <summary>
		/// Level 1 maps to index 0; level 0, or any level above MaxEmplacementLevel, throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData (
			int level)
		{
			return _TurretLevelData [level - 1];
		}

		/// <summary>
		/// This is an as cast, so it yields null when the inherited turret properties are null or
		/// of another type.
		/// </summary>
		public MortarProperties PlayerMortarProperties {
			get { return PlayersTurretProperties as MortarProperties; }
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new MortarProperties ();
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance ()
		{
			return new MortarPropertyModifiers ();
		}

		/// <summary>
		/// Expects this handler's own level-data and properties types, or the as casts yield null
		/// and the assignments throw. Both values are copied from the level entry unchanged, after
		/// the base update has run.
		/// </summary>
		protected override void UpdateEmplacementProperties(
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var currentLevelData = currentLevelDataBase as MortarLevelData;
			var playerProperties = propertiesBase as MortarProperties;

			playerProperties._ProjectileTravelSpeed = currentLevelData._ProjectileTravelSpeed;
			playerProperties._SplashDamageCoefficient = currentLevelData._SplashDamageCoefficient;

		}

	}
}
