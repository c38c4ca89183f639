/*
 * Keeps the acid lobber turret's base properties and per-level data, and adds projectile travel
 * speed to the generic turret values. UpdateEmplacementProperties copies the speed from the chosen
 * level entry into an AcidLobberProperties object. AcidLobberPropertyModifiers merges speed
 * modifiers of the same kind and applies the merged modifier to that value. GetPropertyValues
 * writes the speed into slot 5 of a list that the caller supplies.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	public class TurretAcidLobberDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretAcidLobberDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

		/// <summary>
		/// Entries are stored in level order: entry 0 is level 1, and the count is the highest
		/// level.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		private List<AcidLobberLevelData> _TurretLevelData = new List<AcidLobberLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class AcidLobberLevelData : TurretLevelDataBase
		{
			[Newtonsoft.Json.JsonProperty]
			[SerializeField]
			public float _ProjectileTravelSpeed;
		}

		/// <summary>
		/// Extends the turret modifiers with a single travel-speed modifier.
		/// </summary>
		[System.Serializable]
		public class AcidLobberPropertyModifiers : TurretPropertyModifiers
		{
			[SerializeField]
			[Newtonsoft.Json.JsonProperty]
			public GameDataPropertyModifier _ProjectileTravelSpeed = new GameDataPropertyModifier();

			/// <summary>
			/// When the other modifier is not an AcidLobberPropertyModifiers, only its base turret
			/// part is merged and the speed modifier stays as it was.
			/// </summary>
			public override void Combine(EmplacementDataHandlerBase.EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
			{
				base.Combine(otherPropertiesModifiersBase);

				var acidLobberPropertyModifiers = otherPropertiesModifiersBase as AcidLobberPropertyModifiers;

				if(acidLobberPropertyModifiers != null)
				{
					_ProjectileTravelSpeed
						.Combine(acidLobberPropertyModifiers._ProjectileTravelSpeed);
				}
			}

			/// <summary>
			/// Expects an AcidLobberProperties argument, or the as cast yields null and the
			/// assignment throws. The base turret modifications run before the speed is rewritten.
			/// </summary>
			public override void ModifyEmplacementProperties(EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
			{
				base.ModifyEmplacementProperties (propertiesBase);

				var acidLobberProperties = propertiesBase as AcidLobberProperties;

				// Travel speed is scaled by the _ProjectileTravelSpeed modifier merged in Combine.
				acidLobberProperties._ProjectileTravelSpeed = _ProjectileTravelSpeed.ModifyValue(acidLobberProperties._ProjectileTravelSpeed);
			}
		}
		public class AcidLobberProperties : TurretProperties
		{
			public float _ProjectileTravelSpeed;

			/// <summary>
			/// Slot 5 is overwritten after the base fills the list, so the list must already hold
			/// at least six entries.
			/// </summary>
			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues (values);
				values[5] = _ProjectileTravelSpeed;
			}
		}

		/*** PUBLIC METHODS ************************************************/

		public TurretAcidLobberDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TurretAcidLobber";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TURRET_ACIDLOBBER_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TURRET_ACIDLOBBER_DESCRIPTION");
			}
		}


		public override void Initialize()
		{
			base.Initialize ();
		}

		/// <summary>
		/// Exposes the serialized base record to the turret base class through this override.
		/// </summary>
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
		/// Level 1 maps to index 0; level 0, or any level above the count, throws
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
		public AcidLobberProperties PlayerAcidLobberProperties {
			get { return PlayersTurretProperties as AcidLobberProperties; }
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new AcidLobberProperties ();
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance ()
		{
			return new AcidLobberPropertyModifiers ();
		}

		/// <summary>
		/// Expects this handler's own level-data and properties types. The speed is copied from the
		/// level entry unchanged, after the base update has run.
		/// </summary>
		protected override void UpdateEmplacementProperties(
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var currentLevelData = currentLevelDataBase as AcidLobberLevelData;
			var playerProperties = propertiesBase as AcidLobberProperties;

			playerProperties._ProjectileTravelSpeed = currentLevelData._ProjectileTravelSpeed;
		}

	}
}
