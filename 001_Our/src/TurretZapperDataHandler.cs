/*
 * Holds the zapper turret's data, with base properties and one entry per level, each serializable
 * to JSON and by Unity. The runtime properties object is a TurretZapperProperties.
 * UpdateEmplacementProperties lets the base class fill it, then copies the secondary attack phase
 * list from the base properties into it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class TurretZapperDataHandler : TurretDataHandlerBase
	{
		private const string TAG = "TurretZapperDataHandler: ";

		[JsonProperty]
		[SerializeField]
		protected TurretZapperBasePropertiesData _TurretBaseProperties = new TurretZapperBasePropertiesData();

		[JsonProperty]
		[SerializeField]
		private List<TurretLevelData> _TurretLevelData = new List<TurretLevelData>();

		public override string GameDataTypeID
		{
			get
			{
				return "TurretZapper";
			}
		}

		public override string EmplacementName
		{
			get
			{
				return Localisation.Get().GetString("TURRET_ZAPPER_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get
			{
				return Localisation.Get().GetString("TURRET_ZAPPER_DESCRIPTION");
			}
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Returns the zapper subtype, so the cast in UpdateEmplacementProperties finds its
		/// secondary phase list.
		/// </summary>
		protected override TurretBasePropertiesData TurretBaseProperties
		{
			get
			{
				return _TurretBaseProperties;
			}
		}

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TurretZapperProperties();
		}

		protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);
			// propertiesBase must be a TurretZapperProperties; otherwise obj is null and the next
			// line throws.
			TurretZapperProperties obj = propertiesBase as TurretZapperProperties;
			// Copies the list so that changes to this object's list leave the stored base data
			// alone; the phase objects themselves are still shared.
			obj._SecondaryAttackPhases = new List<ZapperAttackPhaseData>((TurretBaseProperties as TurretZapperBasePropertiesData)._SecondaryAttackPhases);
		}

		public override int MaxEmplacementLevel
		{
			get
			{
				// Levels are 1-based, so valid levels run from 1 to Count.
				return _TurretLevelData.Count;
			}
		}

		public override EmplacementLevelDataBase GetEmplacementLevelData(int level)
		{
			// Level 1 maps to index 0; level 0 or a level above Count throws
			// ArgumentOutOfRangeException.
			return _TurretLevelData[level - 1];
		}

		public class TurretZapperProperties : TurretProperties
		{
			public List<ZapperAttackPhaseData> _SecondaryAttackPhases;

			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues(values);
			}
		}

		[System.Serializable]
		public class ZapperAttackPhaseData
		{
			[JsonProperty]
			[SerializeField]
			[Tooltip("Cell search range for this attack phase.")]
			public int _MaxTargetCellDistance = 1;

			[JsonProperty]
			[SerializeField]
			[Tooltip("Delay in seconds before the next phase is started.")]
			public float _PhaseDelaySeconds = 0.5f;

			[JsonProperty]
			[SerializeField]
			[Tooltip("Coefficient of base damage specifing amount of damage inflicted during this phase.")]
			public float _DamageModifier = 0.5f;
		}

		[System.Serializable]
		public class TurretLevelData : TurretLevelDataBase
		{
		}

		[System.Serializable]
		public class TurretZapperBasePropertiesData : TurretBasePropertiesData
		{
			[JsonProperty]
			[SerializeField]
			[Tooltip("Modifier of target's movement speed.")]
			public List<ZapperAttackPhaseData> _SecondaryAttackPhases = new List<ZapperAttackPhaseData>();
		}
	}
}
