/*
 * Defines the acid lobber trap's base properties, its 1-based level rows with damage tick delay
 * and duration, and the runtime properties built from those rows. The base handler gets
 * TrapAcidLobberProperties and TrapAcidLobberPropertyModifiers through the two factory overrides.
 * UpdateEmplacementProperties then copies a level row's values into the properties, and the
 * modifiers can combine with others and adjust those values. GetPropertyValues writes the two
 * trap-specific values into fixed slots of a shared list.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Our
{
	public class TrapAcidLobberDataHandler : TrapDataHandlerBase
	{
		private const string TAG = "TrapAcidLobberDataHandler: ";

		[SerializeField]
		[JsonProperty]
		protected TrapBasePropertiesData _TrapBaseProperties = new TrapBasePropertiesData();

		[SerializeField]
		[JsonProperty]
		private List<TrapAcidLobberLevelData> _TrapLevelData = new List<TrapAcidLobberLevelData>();

		public override string GameDataTypeID
		{
			get { return "TrapAcidLobber"; }
		}

		public override string EmplacementName
		{
			get { return Localisation.Get().GetString("TRAP_ACIDLOBBER_NAME"); }
		}

		public override string EmplacementDescription
		{
			get { return Localisation.Get().GetString("TRAP_ACIDLOBBER_DESCRIPTION"); }
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// The level count is the length of the level list, with no setter, so levels change only
		/// through the serialized list.
		/// </summary>
		public override int MaxEmplacementLevel
		{
			get { return _TrapLevelData.Count; }
		}

		/// <summary>
		/// Levels are 1-based: level 1 reads index 0, and level 0 or any level above
		/// MaxEmplacementLevel throws ArgumentOutOfRangeException.
		/// </summary>
		public override EmplacementLevelDataBase GetEmplacementLevelData(int level)
		{
			return _TrapLevelData[level - 1];
		}

		public TrapAcidLobberProperties PlayerAcidLobberProperties
		{
			get { return PlayersTrapProperties as TrapAcidLobberProperties; }
		}

		protected override EmplacementPropertiesBase CreateEmplacementPropertiesInstance()
		{
			return new TrapAcidLobberProperties();
		}

		protected override EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance()
		{
			return new TrapAcidLobberPropertyModifiers();
		}

		/// <summary>
		/// Both arguments must be of the acid lobber types, since the as-casts are used without a
		/// null check. The int level duration widens to float here, so a duration of 8 becomes 8f.
		/// </summary>
		protected override void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
		{
			base.UpdateEmplacementProperties(currentLevelDataBase, propertiesBase);

			TrapAcidLobberLevelData trapLevelData = currentLevelDataBase as TrapAcidLobberLevelData;
			TrapAcidLobberProperties trapProperties = propertiesBase as TrapAcidLobberProperties;

			trapProperties._DamageTickDuration = trapLevelData._DamageTickDuration;
			trapProperties._Duration = trapLevelData._Duration;
		}

		[Serializable]
		public class TrapAcidLobberLevelData : TrapLevelDataBase
		{
			[SerializeField]
			[JsonProperty]
			[TableEditor.IncrementedNumberColumn]
			[Tooltip("Delay between every damage inflicted by the trap.")]
			public float _DamageTickDuration;

			[SerializeField]
			[JsonProperty]
			[TableEditor.IncrementedNumberColumn]
			[Tooltip("Trap duration before it fades out.")]
			public int _Duration;
		}

		[Serializable]
		public class TrapAcidLobberPropertyModifiers : TrapPropertyModifiers
		{
			[SerializeField]
			[JsonProperty]
			public GameDataPropertyModifier _DamagePerSecond = new GameDataPropertyModifier();

			[SerializeField]
			[JsonProperty]
			public GameDataPropertyModifier _Duration = new GameDataPropertyModifier();

			/// <summary>
			/// The base fields are always combined, and the two acid lobber modifiers are combined
			/// only when the other object is a TrapAcidLobberPropertyModifiers.
			/// </summary>
			public override void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
			{
				base.Combine(otherPropertiesModifiersBase);
				TrapAcidLobberPropertyModifiers otherPropertiesModifiers = otherPropertiesModifiersBase as TrapAcidLobberPropertyModifiers;
				if (otherPropertiesModifiers != null)
				{
					_DamagePerSecond.Combine(otherPropertiesModifiers._DamagePerSecond);
					_Duration.Combine(otherPropertiesModifiers._Duration);
				}
			}

			/// <summary>
			/// The properties must be TrapAcidLobberProperties, because for any other type the
			/// as-cast gives null and the next lines throw NullReferenceException.
			/// </summary>
			public override void ModifyEmplacementProperties(EmplacementPropertiesBase propertiesBase)
			{
				base.ModifyEmplacementProperties(propertiesBase);

				TrapAcidLobberProperties properties = propertiesBase as TrapAcidLobberProperties;

				properties._DamageTickDuration = _DamagePerSecond.ModifyValue(properties._DamageTickDuration);
				properties._Duration = _Duration.ModifyValue(properties._Duration);
			}
		}

		public class TrapAcidLobberProperties : TrapProperties
		{
			public float _DamageTickDuration;
			public float _Duration;

			/// <summary>
			/// Slots 6 and 7 are written by index, so the list must already hold at least eight
			/// entries or ArgumentOutOfRangeException is thrown. The base values are filled first.
			/// </summary>
			public override void GetPropertyValues(List<float> values)
			{
				base.GetPropertyValues(values);
				values[6] = _DamageTickDuration;
				values[7] = _Duration;
			}
		}
	}
}
