/*
 * Keeps the mud trap's per-level data and builds mud-specific properties and modifiers from it.
 * For a chosen level, UpdateEmplacementProperties copies the slow-down factor and the duration
 * from that level's entry into a TrapMudProperties object. TrapMudPropertyModifiers merges with
 * other modifiers of the same kind and then applies the merged result to those two values.
 * GetPropertyValues writes both values into fixed slots of a list that the caller supplies.
 */
using UnityEngine;
using Our.TableEditor;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	public class TrapMudDataHandler : TrapDataHandlerBase
	{
		private const string TAG = "TrapMudDataHandler: ";

		/*** PRIVATE VARIABLES *******************************************/

		[Newtonsoft.Json.JsonProperty]
		[SerializeField]
		protected TrapBasePropertiesData _TrapBaseProperties = new TrapBasePropertiesData();

		/// <summary>
		/// Entries are stored in level order, so entry 0 is level 1, and the count is the highest
		/// level.
		/// </summary>
		[SerializeField]
		[Newtonsoft.Json.JsonProperty]
		private List<TrapMudLevelData> _TrapLevelData = new List<TrapMudLevelData>();

		/*** PUBLIC NESTED TYPES *******************************************/

		[System.Serializable]
		public class TrapMudLevelData : TrapDataHandlerBase.TrapLevelDataBase
		{
			// Player level from which the mud trap has this level (it is not upgraded in the workshop).
			[Newtonsoft.Json.JsonProperty]
			[SerializeField]
			public int _RequiredPlayerLevel;

			[SerializeField]
			[IncrementedNumberColumn]
			[Newtonsoft.Json.JsonProperty]
			[Tooltip("How much are soldiers slowed down.")]
			public float _SpeedModificator;

			[Newtonsoft.Json.JsonProperty]
			[SerializeField]
			[IncrementedNumberColumn]
			[Tooltip("How long are soldiers being slow down after leaving the mud cell.")]
			public int _Duration;
		}

		/// <summary>
		/// Adds one modifier for each mud value on top of the shared trap modifiers.
		/// </summary>
		[System.Serializable]
		public class TrapMudPropertyModifiers : TrapPropertyModifiers
		{
			[Newtonsoft.Json.JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _SpeedModificator = new GameDataPropertyModifier();
			[Newtonsoft.Json.JsonProperty]
			[SerializeField]
			public GameDataPropertyModifier _Duration = new GameDataPropertyModifier();

			/// <summary>
			/// When the other modifier is not a TrapMudPropertyModifiers, only its base trap part
			/// is merged and both mud modifiers stay as they were.
			/// </summary>
			public override void Combine(EmplacementDataHandlerBase.EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
			{
				base.Combine(otherPropertiesModifiersBase);

				var mudPropertyModifiers = otherPropertiesModifiersBase as TrapMudPropertyModifiers;

				if(mudPropertyModifiers != null)
				{
					_SpeedModificator.Combine(mudPropertyModifiers._SpeedModificator);
					_Duration.Combine(mudPropertyModifiers._Duration);
				}

			}

			/// <summary>
			/// Expects a TrapMudProperties argument; any other type leaves the as cast null, and
			/// the first assignment below throws.
			/// </summary>
			public override void ModifyEmplacementProperties(EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
			{
				base.ModifyEmplacementProperties (propertiesBase);

				var mudProperties = propertiesBase as TrapMudProperties;

				// Both mud values are scaled by the _SpeedModificator and _Duration modifiers
				// declared here.
				mudProperties._SpeedModificator = _SpeedModificator.ModifyValue(mudProperties._SpeedModificator);
				mudProperties._Duration = _Duration.ModifyValue(mudProperties._Duration);
			}
		}

		public class TrapMudProperties : TrapProperties
		{
			public float _SpeedModificator;
			public float _Duration;

			/// <summary>
			/// The base values are written first, and then slots 8 and 7 are overwritten. The list
			/// must already hold at least nine entries, or the indexer throws.
			/// </summary>
			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues (values);
				values[8] = _SpeedModificator;
				values[7] = _Duration;
			}
		}

		/*** PUBLIC METHODS ************************************************/

		public TrapMudDataHandler()
		{

		}

		public override string GameDataTypeID
		{
			get {
				return "TrapMud";
			}
		}

		public override string EmplacementName
		{
			get {
				return Localisation.Get().GetString("TRAP_MUD_NAME");
			}
		}

		public override string EmplacementDescription
		{
			get {
				return Localisation.Get().GetString("TRAP_MUD_DESCRIPTION");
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

		public override EmplacementDataHandlerBase.EmplacementLevelDataBase GetEmplacementLevelData (
			int level)
		{
			// Level 1 maps to index 0; level 0, or any level above the count, throws
			// ArgumentOutOfRangeException.
			return _TrapLevelData [level - 1];
		}

		/// <summary>
		/// Returns the handler's own list, not a copy. Adding or removing entries therefore changes
		/// MaxEmplacementLevel and the levels that GetEmplacementLevelData can read.
		/// </summary>
		public List<TrapMudLevelData> GetTrapLevelData()
		{
			return _TrapLevelData;
		}

		/// <summary>
		/// This is an as cast, so it yields null when the inherited trap properties are null or of
		/// another type.
		/// </summary>
		public TrapMudProperties PlayerMudProperties {
			get { return PlayersTrapProperties as TrapMudProperties; }
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TrapMudProperties ();
		}

		protected override EmplacementDataHandlerBase.EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance ()
		{
			return new TrapMudPropertyModifiers ();
		}

		/// <summary>
		/// Expects this handler's own level-data and properties types, or the as casts yield null
		/// and the assignments throw. Both values are copied from the level entry unchanged.
		/// </summary>
		protected override void UpdateEmplacementProperties(
			EmplacementDataHandlerBase.EmplacementLevelDataBase currentLevelDataBase,
			EmplacementDataHandlerBase.EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties (currentLevelDataBase, propertiesBase);
			var currentLevelData = currentLevelDataBase as TrapMudLevelData;
			var playerProperties = propertiesBase as TrapMudProperties;

			playerProperties._SpeedModificator = currentLevelData._SpeedModificator;
			// The level entry's int duration is widened to the float field of the properties here;
			// for example, 3 becomes 3.0.
			playerProperties._Duration = currentLevelData._Duration;
		}

	}
}
