/*
 * Keeps the barricade turret's base properties and per-level data. Each level adds an active
 * duration and a recharge duration, both in seconds. UpdateEmplacementProperties copies both
 * durations from the level entry into a TurretBarricadeProperties object.
 * GetTurretBarricadeProperties returns the properties that the base produces for a level, cast to
 * that type. The class uses opt-in JSON serialization, so Newtonsoft.Json reads and writes only
 * the members that carry JsonProperty.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;



namespace Our
{
	[JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
	public class TurretBarricadeDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretBarricadeDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		private List<TurretBarricadeLevelData> _TurretLevelData = new List<TurretBarricadeLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class TurretBarricadeLevelData : TurretLevelDataBase
		{
			[Tooltip("Duration in seconds for active state")]
			[Newtonsoft.Json.JsonProperty]
			public float _DurationActive;

			[Newtonsoft.Json.JsonProperty]
			[Tooltip("Duration in seconds for idle state")]
			public float _DurationRecharge;
		}

		/// <summary>
		/// Has no GetPropertyValues override, so this type does not add the two durations to the
		/// value list.
		/// </summary>
		public class TurretBarricadeProperties: TurretProperties
		{
			public float _DurationActive;
			public float _DurationRecharge;
		}

		/*** PUBLIC METHODS ************************************************/

		public TurretBarricadeDataHandler()
		{

		}

		/// <summary>
		/// This is a direct cast: it throws InvalidCastException if the base returns another
		/// properties type, and it passes a null result through unchanged.
		/// </summary>
		public TurretBarricadeProperties GetTurretBarricadeProperties(int level)
		{
			return (TurretBarricadeProperties)GetEmplacementProperties (level);
		}

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TurretBarricadeProperties ();
		}

		/// <summary>
		/// Expects this handler's own level-data and properties types, or the as casts yield null
		/// and the assignments throw. Both durations are copied from the level entry unchanged.
		/// </summary>
		protected override void UpdateEmplacementProperties (
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var currentLevelData = currentLevelDataBase as TurretBarricadeLevelData;
			var playerProperties = propertiesBase as TurretBarricadeProperties;

			playerProperties._DurationActive = currentLevelData._DurationActive;
			playerProperties._DurationRecharge = currentLevelData._DurationRecharge;

		}

		public override string GameDataTypeID
		{
			get {
				return "TurretBarricade";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TURRET_BARRICADE_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TURRET_BARRICADE_DESCRIPTION");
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

	}
}
