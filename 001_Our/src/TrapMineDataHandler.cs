/*
 * Keeps the mine's tuning data, a shared base record plus one entry per upgrade level, and turns
 * it into a mine-specific properties object. The factory overrides give the base handler
 * TrapMineProperties and TrapMinePropertyModifiers instances. UpdateEmplacementProperties fills a
 * properties object from the chosen level entry. The explosion delay comes from that level entry.
 * The reveal range comes from the base record, so it is the same at every level.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	public class TrapMineDataHandler : TrapDataHandlerBase
	{
		private const string TAG = "TrapMineDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/


		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		protected TrapMineBasePropertiesData _TrapBaseProperties = new TrapMineBasePropertiesData();

		/// <summary>
		/// Entries are stored in level order, so entry 0 is level 1, and the list length is the
		/// highest level.
		/// </summary>
		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		private List<TrapMineLevelData> _TrapLevelData = new List<TrapMineLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class TrapMineBasePropertiesData : TrapDataHandlerBase.TrapBasePropertiesData
		{
			/// <summary>
			/// UpdateEmplacementProperties copies this value into the properties of every level; it
			/// is 3 unless the data sets another value.
			/// </summary>
			[IncrementedNumberColumn]
			[SerializeField]
			[Newtonsoft.Json.JsonProperty]
			[Tooltip("Extension of GridSize of the mine at which it will be revealed")]
			public int _RevealGridRange = 3;
		}

		[System.Serializable]
		public class TrapMineLevelData : TrapDataHandlerBase.TrapLevelDataBase
		{
			[SerializeField] [Newtonsoft.Json.JsonProperty]
			[IncrementedNumberColumn]
			[Tooltip("Delay between triggering the mine and it's explosion.")]
			public float _ExplosionDelaySeconds;
		}

		/// <summary>
		/// Adds no mine-specific modifiers; both overrides only call the trap base, so modifiers
		/// reach just the shared trap values.
		/// </summary>
		[System.Serializable]
		public class TrapMinePropertyModifiers : TrapPropertyModifiers
		{
			public override void Combine(EmplacementDataHandlerBase.EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
			{
				base.Combine(otherPropertiesModifiersBase);
			}

			public override void ModifyEmplacementProperties(EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
			{
				base.ModifyEmplacementProperties (propertiesBase);
			}
		}

		public class TrapMineProperties : TrapProperties
		{
			public float _ExplosionDelaySeconds;
			/// <summary>
			/// The initial 1 is replaced when UpdateEmplacementProperties copies in the base
			/// record's reveal range.
			/// </summary>
			public int _RevealGridRange = 1;

			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues (values);
			}
		}

		/*** PUBLIC METHODS ************************************************/

		public TrapMineDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TrapMine";
			}
		}

		public override string EmplacementName
		{
			get {
				// The text is looked up from the localisation key on every read and is not cached.
				return Localisation.Get().GetString("TRAP_MINE_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TRAP_MINE_DESCRIPTION");
			}
		}


		public override void Initialize()
		{
			base.Initialize ();
		}

		public override int MaxEmplacementLevel
		{
			get { return _TrapLevelData.Count; }
		}

		/// <summary>
		/// Levels are 1-based: level 1 reads index 0. Level 0, or any level above
		/// MaxEmplacementLevel, makes the list indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData (
			int level)
		{
			return _TrapLevelData [level - 1];
		}

		/// <summary>
		/// This is an as cast, so it yields null when the inherited trap properties are null or of
		/// another type.
		/// </summary>
		public TrapMineProperties PlayerMineProperties {
			get { return PlayersTrapProperties as TrapMineProperties; }
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TrapMineProperties ();
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance ()
		{
			return new TrapMinePropertyModifiers ();
		}

		/// <summary>
		/// Expects this handler's own level-data and properties types; with any other type the as
		/// casts yield null and the assignments throw. The base update runs first, and then the
		/// mine fields are written over its result.
		/// </summary>
		protected override void UpdateEmplacementProperties(
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var currentLevelData = currentLevelDataBase as TrapMineLevelData;
			var playerProperties = propertiesBase as TrapMineProperties;

			playerProperties._ExplosionDelaySeconds = currentLevelData._ExplosionDelaySeconds;

			playerProperties._RevealGridRange = _TrapBaseProperties._RevealGridRange;
		}

	}
}
