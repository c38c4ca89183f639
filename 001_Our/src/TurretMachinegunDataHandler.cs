/*
 * Supplies machine-gun turret data in which the shared base record carries one extra value, a
 * target movement speed override. UpdateEmplacementProperties copies that value into
 * _TargetSpeedModificator. Because the value comes from the base record and not from a level
 * entry, it is identical at every level. GetPropertyValues writes it into slot 8. The class uses
 * opt-in JSON, so only members with JsonProperty are serialized.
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
	public class TurretMachinegunDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretMachinegunDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		protected TurretMachinegunBasePropertiesData _TurretBaseProperties = new TurretMachinegunBasePropertiesData();

		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class TurretLevelData : TurretLevelDataBase
		{

		}

		/// <summary>
		/// The TurretBaseProperties override returns a field of this subtype, which lets
		/// UpdateEmplacementProperties cast it back without getting null.
		/// </summary>
		[System.Serializable]
		public class TurretMachinegunBasePropertiesData : TurretBasePropertiesData
		{
			/// <summary>
			/// The default of 1.0 stays in effect when the data gives no value.
			/// </summary>
			[JsonProperty]
			[SerializeField]
			[Tooltip("Modifier of target's movement speed.")]
			public float _TargetMovementSpeedOverride = 1.0f;
		}

		public class TurretMachinegunProperties : TurretProperties
		{
			public float _TargetSpeedModificator;
			/// <summary>
			/// Slot 8 is overwritten after the base fills the list, so the list must already hold
			/// at least nine entries.
			/// </summary>
			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues (values);
				values[8] = _TargetSpeedModificator;
			}
		}

		/*** PUBLIC METHODS ************************************************/

		public TurretMachinegunDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TurretMachinegun";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TURRET_MACHINEGUN_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TURRET_MACHINEGUN_DESCRIPTION");
			}
		}


		public override void Initialize()
		{
			base.Initialize ();
		}

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TurretMachinegunProperties ();
		}

		protected override TurretBasePropertiesData TurretBaseProperties
		{
			get
			{
				return _TurretBaseProperties;
			}
		}

		/// <summary>
		/// Reads no level data; only the properties argument has to be a
		/// TurretMachinegunProperties, or the as cast yields null and the assignment throws.
		/// </summary>
		protected override void UpdateEmplacementProperties (
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var properties = propertiesBase as TurretMachinegunProperties;

			properties._TargetSpeedModificator = (TurretBaseProperties as TurretMachinegunBasePropertiesData)._TargetMovementSpeedOverride;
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
