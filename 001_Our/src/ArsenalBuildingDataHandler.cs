/*
 * Holds the arsenal building's per-level data and its commander ability data, and keeps the values
 * derived from them in step with the building level. Initialize first binds each commander ability
 * handler to its data, gathers the min/max property ranges across all abilities and wires upgrade
 * events, and only then runs the base initialization. When the level changes,
 * UpdateLevelBasedValues selects the matching level entry (or null if not built) and notifies
 * every soldier handler, while OnBuildingLevelChanged notifies each ability handler. Ability
 * upgrade events are re-raised through this class's own callbacks, and the GUI property lists
 * combine level data with a prefab-configured GUI config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Our.TableEditor;
using Our.UI;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ArsenalBuildingDataHandler : BuildingDataHandlerBase
	{
		const string TAG = "ArsenalBuildingDataHandler: ";

		/// <summary>
		/// The base class uses these keys to store the building level and upgrade timer in player
		/// data, so renaming either one changes where that data is read from.
		/// </summary>
		const string _BuildingLevelSaveKey = "Arsenal/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Arsenal/UpgradeTimer";

		#region Data storage //------------------------------------------------------------------

		//	all level-based values are provided here
		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		//	contains commander abilities data
		[JsonProperty, SerializeField] public CommanderAbilitiesData _CommanderAbilitiesData = new CommanderAbilitiesData();

		//	level data for current building level
		BuildingLevelData _CurrentPlayerProperties;

		#endregion



		#region Getters/Setters //----------------------------------------------------------

		//	building name, eg. TheMainBase
		public override string GameDataTypeID { get { return "ArsenalBuilding"; } }

		//	building name, eg. "Main Base"
		public override string BuildingName { get { return Localisation.Get().GetString( "ARSENAL_BUILDING_NAME" ); } }

		//	key under which we are storing building lvl in player data
		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

		//	key under which we are storing upgrade timer in player data
		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		//	max available building level
		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }

		//	gets data for required building level - some lise are index-based (starting 0),
		//	but buildings work on 1-6 index, so we are correcting data here
		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Levels are 1-based but the list is 0-based, so level 1 reads index 0 and
			// MaxBuildingLevel reads the last entry; level 0 or a level above the count throws
			// from the list indexer.
			return _BuildingLevelData[ level - 1 ];
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}

		public override void Initialize()
		{
			// Abilities are set up before base.Initialize, so their data, min/max ranges and event
			// wiring already exist when the base runs its own setup.
			Initialize_CommanderAbilities();
			base.Initialize();
		}

		protected override void OnBuildingLevelChanged()
		{
			base.OnBuildingLevelChanged();

			// This runs after the base has handled the change, so each ability handler is told
			// about the new arsenal level second.
			for ( int i = 0; i < _CommanderAbilityDataHandlers.Count; ++i )
				_CommanderAbilityDataHandlers[i].OnArsenalBuildingLevelChanged();
		}

		public BuildingLevelData CurrentPlayerProperties
		{
			get
			{
				// Only an error is logged; the field is still returned, and it is null whenever
				// UpdateLevelBasedValues found the building unbuilt.
				if ( this.IsBuildingBuilt == false )
				{
					Debug.LogError( TAG + "Accessing arsenal building data while the building is not even built!" );
				}

				return _CurrentPlayerProperties;
			}
			set
			{
				_CurrentPlayerProperties = value;
			}
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();
				
			// An unbuilt building gets null rather than level data, because GetBuildingLevelData
			// has no entry for level 0.
			if ( IsBuildingBuilt )
			{
				_CurrentPlayerProperties = GetBuildingLevelData( BuildingLevel );
			}
			else
				_CurrentPlayerProperties = null;

			//	let all soldiers know that some properties changed
			GameData gameData = GameData.Get();
			// Every soldier handler is notified on each recalculation, including when the building
			// is not built, so arsenal-dependent soldier values can refresh.
			for ( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
				gameData.GetSoldierDataHandler( i ).OnArsenalPropertiesUpdated();
		}

		#endregion

		#region Commander abilities //----------------------------------------------------

		/// <summary>
		/// Contains all commander abilities handlers and data for them. Read only
		/// </summary>
		public ArrayWrapperBase<CommanderAbilityDataHandler> CommanderAbilityDataHandlers { get { return _CommanderAbilityDataHandlers; } }


		/// <summary>
		/// Minimal acheivable values for each commander ability property type - upgraded abilities
		/// might have different (better) stats, but this is the absolute minimum.
		/// </summary>
		public List<PropertyIndicatorWithProgressAndValueChange.Value> MinCommanderPropertyValues { get { return _MinCommanderPropertyValues; } }

		/// <summary>
		/// Maximal acheivable values for each commander ability property type - upgraded abilities
		/// might have different (better) stats, but this is the minimum.
		/// </summary>
		public List<PropertyIndicatorWithProgressAndValueChange.Value> MaxCommanderPropertyValues { get { return _MaxCommanderPropertyValues; } }

		public int GetCommanderAbilityHandlerCount()
		{
			return _CommanderAbilityDataHandlers.Count;
		}

		public bool ContainsAvailableCommanderAbilities()
		{
			// A null result from Find is treated as no match, so this is true when at least one
			// handler reports IsAvailable.
			return null != _CommanderAbilityDataHandlers.Find(abilityDataHandler => abilityDataHandler.IsAvailable );
		}

		public CommanderAbilityDataHandler GetCommanderAbilityHandler( int index )
		{
			return _CommanderAbilityDataHandlers[ index ];
		}

		public CommanderAbilityDataHandler GetCommanderAbilityHandler( string abilityGameDataID )
		{
			return _CommanderAbilityDataHandlers.Find( h => h.CommanderAbilityGameDataID == abilityGameDataID );
		}

		public bool IsCommanderAbilityUpgrading()
		{
			return null != _CommanderAbilityDataHandlers.Find( h => h.IsUpgrading() );
		}

		public CommanderAbilityDataHandler FindCommanderAbilityHandlerUnlockedOnLevel( int level )
		{
			// Matches on the required arsenal level of each ability's first level, giving the
			// ability that unlocks at that building level; if several share it, only the first
			// found is returned.
			return _CommanderAbilityDataHandlers.Find( c => c.GetFirstLevelAbilityData()._RequiredArsenalBuildingLevel == level );
		}

		private void Initialize_CommanderAbilities()
		{
			List<PropertyIndicatorWithProgressAndValueChange.Value> tempValues = new List<PropertyIndicatorWithProgressAndValueChange.Value>();
			// All three lists are sized to the number of property types, so each index is one
			// property type across every ability.
			tempValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );
			MinCommanderPropertyValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );
			MaxCommanderPropertyValues.SetSize( CommanderAbilityDataBase._PropertyTypesCount );

			for ( int propertyTypeValueIndex = 0; propertyTypeValueIndex < MaxCommanderPropertyValues.Count; ++propertyTypeValueIndex )
			{
				tempValues[ propertyTypeValueIndex ] = 0f;
				// Min starts at float.MaxValue and max at 0, so the first set value replaces the
				// min and any positive value raises the max; a property type that no ability sets
				// keeps these starting values.
				MinCommanderPropertyValues[ propertyTypeValueIndex ] = float.MaxValue;
				MaxCommanderPropertyValues[ propertyTypeValueIndex ] = 0f;
			}

			List<CommanderAbilityDataBase> commanderAbilityDataList = _CommanderAbilitiesData.GetAbilityDataList();
			for ( int abilityDataIndex = 0; abilityDataIndex < commanderAbilityDataList.Count; ++abilityDataIndex )
			{
				CommanderAbilityDataBase abilityData = commanderAbilityDataList[ abilityDataIndex ];
				CommanderAbilityDataHandler abilityHandler =
					_CommanderAbilityDataHandlers.Find( h => h.CommanderAbilityGameDataID == abilityData.GameDataID );
				if ( abilityHandler == null )
				{
					// Ability data with no matching handler is logged and skipped, so it is
					// neither initialized nor counted in the min/max ranges.
					Debug.LogError( "Ability handler is not in handler list: {0}!".Format_( abilityData.GameDataID ), this );
					continue;
				}

				abilityHandler.Initialize( abilityData );

				for ( int propertyIndex = 0; propertyIndex < MaxCommanderPropertyValues.Count; ++propertyIndex )
				{
					// Each ability starts from _NoValue, so entries its properties leave untouched
					// fail IsSet below and don't take values left over from the previous ability.
					tempValues[ propertyIndex ] = PropertyIndicatorWithProgressAndValueChange.Value._NoValue;
				}
				// Only the first and last levels are read, so a middle level outside that span
				// does not widen the ranges. Example: first/last values 3 and 7 for one ability
				// and 5 and 10 for another give min 3 and max 10.
				for ( int levelIndex = 0; levelIndex < 2; ++levelIndex )
				{
					if ( levelIndex == 0 )
					{
						abilityHandler.GetFirstLevelAbilityData().AbilityProperties.GetPropertyValues( tempValues );
					}
					else
					{
						abilityHandler.GetLastLevelAbilityData().AbilityProperties.GetPropertyValues( tempValues );
					}

					for ( int propertyTypeValueIndex = 0; propertyTypeValueIndex < MaxCommanderPropertyValues.Count; ++propertyTypeValueIndex )
					{
						var maybeValue = tempValues[ propertyTypeValueIndex ];
						if ( !maybeValue.IsSet )
							continue;

						MinCommanderPropertyValues[ propertyTypeValueIndex ] = MinCommanderPropertyValues[ propertyTypeValueIndex ].Min( tempValues[ propertyTypeValueIndex ] );
						MaxCommanderPropertyValues[ propertyTypeValueIndex ] = MaxCommanderPropertyValues[ propertyTypeValueIndex ].Max( tempValues[ propertyTypeValueIndex ] );
					}
				}
			}

			// Subscribes on every handler in the wrapper, including any that had no data; each
			// further call of this method adds another subscription, and every event is then
			// forwarded once per subscription.
			_CommanderAbilityDataHandlers.ForEach( abilityHandler => {

				abilityHandler._OnAbilityStartedUpgrade +=
					() => OnAbilityStartUpgrade( abilityHandler );
				abilityHandler._OnAbilityLevelChanged +=
					( newLevel, oldLevel ) => OnAbilityFinishUpgrade( abilityHandler );
			} );
		}

		/// <summary>
		/// Public callbacks that stay null until someone subscribes, which is why both forwarders
		/// check for null before invoking.
		/// </summary>
		public System.Action< CommanderAbilityDataHandler > _OnAbilityStartUpgrade;
		public System.Action< CommanderAbilityDataHandler > _OnAbilityFinishUpgrade;

		void OnAbilityStartUpgrade( CommanderAbilityDataHandler abilityHandler )
		{
			if ( null != _OnAbilityStartUpgrade )
				_OnAbilityStartUpgrade( abilityHandler );
		}

		void OnAbilityFinishUpgrade( CommanderAbilityDataHandler abilityHandler )
		{
			if ( null != _OnAbilityFinishUpgrade )
				_OnAbilityFinishUpgrade( abilityHandler );
		}

		/// <summary>
		/// This field has no JsonProperty, and the class serializes only opted-in members to JSON,
		/// so the handler set comes from Unity serialization while the ability data comes from
		/// JSON.
		/// </summary>
		[CommanderAbilitiesHandlers, SerializeField] ArsenalBuildingDataHandler.CommanderAbilityDataHandlerArrayWrapper _CommanderAbilityDataHandlers = new CommanderAbilityDataHandlerArrayWrapper();

		/// <summary>
		/// Not serialized; these lists stay empty until Initialize_CommanderAbilities fills them.
		/// </summary>
		List<PropertyIndicatorWithProgressAndValueChange.Value> _MinCommanderPropertyValues = new List<PropertyIndicatorWithProgressAndValueChange.Value>();
		List<PropertyIndicatorWithProgressAndValueChange.Value> _MaxCommanderPropertyValues = new List<PropertyIndicatorWithProgressAndValueChange.Value>();
		#endregion
		//////////////////////////////////////////////////////////////////////////////


			/* IMPORTANT!!!
			 * 
			 * 	All GUI properties need to be configured in the prefab itself (gui prefab, watch for subprefabs),
			 * _NOT_ via object serialization/deserialization, as previously (Assets/z_Prefabs/__Packs_2/GUI/_Game Scene/GoalModule.prefab)
			 */
		[SerializeField] GUIPropertiesConfig _GUIPropertiesConfig;
		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated. Base properties come first,
		/// and an invalid level throws only when enumeration reaches GetBuildingLevelData.
		/// </summary>
		public override IEnumerable<BuildingGUIProperty> GetGUIProperties( int level )
		{
			foreach ( BuildingGUIProperty p in base.GetGUIProperties( level ) ) yield return p;

			BuildingLevelData levelData = GetBuildingLevelData( level );
			yield return new BuildingGUIProperty( levelData._TroopDamageBonus, _GUIPropertiesConfig._TroopDamageBonus );
		}

		public override IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties( int level )
		{
			BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

			// Level 1 has no previous entry, so a new BuildingLevelData with a troop damage bonus
			// of 0 is used instead. For example, a level 1 bonus of 5 is shown as a change from 0
			// to 5.
			BuildingLevelData prevLevelData = ( level != 1 ) ? GetBuildingLevelData( level - 1 ) : new BuildingLevelData();
			BuildingLevelData currLevelData = GetBuildingLevelData( level );
			// The max-level value is the upper end of the range shown for this property.
			BuildingLevelData maxLevelData = GetBuildingLevelData( MaxBuildingLevel );

			upgradeProperty._Configuration = _GUIPropertiesConfig._UpgradeTroopDamageBonus;
			upgradeProperty._PreviousLevelBaseValue = prevLevelData._TroopDamageBonus;
			upgradeProperty._CurrentLevelBaseValue = currLevelData._TroopDamageBonus;
			upgradeProperty._MaxLevelBaseValue = maxLevelData._TroopDamageBonus;
			// The arsenal's own upgrade property is yielded before the base ones, the reverse of
			// the order in GetGUIProperties.
			yield return upgradeProperty;

			foreach ( BuildingUpgradeGUIProperty p in base.GetUpgradeGUIProperties( level ) ) yield return p;
		}

		//////////////////////////////////////////////////////////////////////////////

		[Serializable] class CommanderAbilityDataHandlerArrayWrapper : ArrayWrapperBase< CommanderAbilityDataHandler > {};

		#region Subclasses //--------------------------------------------------------------------

		[Serializable]
		public class CommanderAbilitiesData
		{
			[JsonProperty, SerializeField, RowDataContainer] public CommanderAbilityDataExplosiveBarrage _ExplosiveBarrage;
			[JsonProperty, SerializeField, RowDataContainer] public CommanderAbilityDataSabotage _Sabotage;
			[JsonProperty, SerializeField, RowDataContainer] public CommanderAbilityDataFocusFire _FocusFire;
			[JsonProperty, SerializeField, RowDataContainer] public CommanderAbilityDataFieldRepairs _FieldRepairs;

			/// <summary>
			/// Builds a new list on each call, always in the same order of the four ability fields.
			/// </summary>
			public List<CommanderAbilityDataBase> GetAbilityDataList()
			{
				List<CommanderAbilityDataBase> abilityDataList = new List<CommanderAbilityDataBase>();
				abilityDataList.Add( _ExplosiveBarrage );
				abilityDataList.Add( _Sabotage );
				abilityDataList.Add( _FocusFire );
				abilityDataList.Add( _FieldRepairs );
				return abilityDataList;
			}
		}

		/// <summary>
		/// For each possible level, there is one class instance which contains data for each level - for 
		/// example, the propertie differ between one level and another. On each level change, current
		/// class instance of level data is the one being used to update all properties.
		/// </summary>
		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			//	FIVE data sets - one set for each, level 0-4
			[JsonProperty, SerializeField, IncrementedNumberColumn] public float _TroopDamageBonus;
			[JsonProperty, SerializeField] public int _MaxAbilityTypesInBattle;
		}

		#endregion

		/// <summary>
		/// Unity-serialized GUI configs; the troop damage bonus entries here are used by the two
		/// GUI property methods above.
		/// </summary>
		[Serializable]
		private struct GUIPropertiesConfig
		{
			[SerializeField] public BuildingGUIProperty.Config _TroopDamageBonus;
			[SerializeField] public BuildingUpgradeGUIProperty.Config _UpgradeTroopDamageBonus;
		}
	}
}
