/*
 * Supplies the cannon turret's data: a base properties record, a list of level entries with no
 * fields beyond the generic turret ones, a type ID and localised texts. No factory or update
 * method is overridden here, so properties and modifiers are built entirely by the turret base
 * class.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	public class TurretCannonDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretCannonDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		protected TurretBasePropertiesData _TurretBaseProperties = new TurretBasePropertiesData();

		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class TurretLevelData : TurretLevelDataBase
		{

		}

		/*** PUBLIC METHODS ************************************************/

		public TurretCannonDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TurretCannon";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TURRET_CANNON_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TURRET_CANNON_DESCRIPTION");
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

	}
}
