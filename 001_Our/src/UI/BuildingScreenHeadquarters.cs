/*
 * Drives the headquarters building screen: it keeps one static instance, tracks the mission
 * selection and starts the chosen mission. Mission set UIs register themselves so indicators can
 * be found by mission ID. The sibling selected-mission component reports each selection change
 * back here, which refreshes the start button. While the screen is open, the last selected
 * indicator is remembered per act, and the memory is cleared when the screen closes. On opening,
 * that memory or the first not-completed mission decides which indicator is selected.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(BuildingScreenHeadquartersCurrentlySelectedMission))]
	public class BuildingScreenHeadquarters : BuildingScreenBase
	{
		const String TAG = "BuildingScreenHeadquarters: ";

		// --- Variables ---
		// Components with ID
		Button _StartMissionButton;
		Text _StartMissionButtonLabel;
		Text _CurrentMapNameLabel;

		[SerializeField] [RequiredComponentID(typeof(Button), true)]	String _StartMissionButtonComponentID = "start_mission_button";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _StartMissionButtonLabelComponentID = "start_mission_button_label";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		protected String _CurrentMapNameLabelComponentID = "current_map_name_label";

		[SerializeField] BuildingScreenHeadquartersMissionIndicator _MissionIndicatorPrefab;
		[SerializeField] bool _DisableStartMissionButtonWhenMissionNotOpened = false;
		[SerializeField] LocalisedString _RecommendedLevelWarningString = new LocalisedString( "LOW_RECOMMENDED_LEVEL_CONFIRMATION" );

		// Static
		private static BuildingScreenHeadquarters _Instance;
		List<BuildingScreenHeadquartersMissionSet> _MissionSetUIList = new List<BuildingScreenHeadquartersMissionSet>();
		/// <summary>
		/// Holds the last selected indicator per act key. Entries may hold null, and the whole map
		/// is cleared when the screen begins closing.
		/// </summary>
		Dictionary<int,BuildingScreenHeadquartersMissionIndicatorRoot> _LastSelectedMissionIndicators = new Dictionary<int,BuildingScreenHeadquartersMissionIndicatorRoot>();

		int _CurrentlySelectedAct = 0;
		BuildingScreenHeadquartersCurrentlySelectedMission _CurrentlySelectedMissionIndicator;

		// --- Methods ---
		private void UpdateComponentsWithID()
		{
			_StartMissionButton			= NewComponentsWithID.GetRegisteredComponent<Button>( _StartMissionButtonComponentID );
			_StartMissionButtonLabel	= NewComponentsWithID.GetRegisteredComponent<Text>( _StartMissionButtonLabelComponentID );

			// The map name label is optional: with an empty ID the lookup is skipped and the field
			// stays null, which OnCurrentMissionSetChanged checks before writing.
			if ( !_CurrentMapNameLabelComponentID.IsEmptyOrNull() )
			{
				_CurrentMapNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>( _CurrentMapNameLabelComponentID );
			}
		}

		// --- Properties ---
		public BuildingScreenHeadquartersMissionIndicator	MissionIndicatorPrefab				{ get { return _MissionIndicatorPrefab; } }
		public override BuildingDataHandlerBase				BuildingDataBase					{ get { return GameData.Get().HeadquartersBuildingDataHandler; } }
		public override MilitaryBaseBuilding				MilitaryBaseBuilding				{ get { return MilitaryBaseBuildingHeadquarters.Get(); } }
		public BuildingScreenHeadquartersCurrentlySelectedMission  CurrentlySelectedMissionIndicator { get { return _CurrentlySelectedMissionIndicator; } } 

		public static BuildingScreenHeadquarters Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Call this method only during gameplay -> during building!
		/// </summary>
		public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicator( String missionID )
		{
			BuildingScreenHeadquartersMissionIndicatorRoot indicator = null;

			// Searches the sets in registration order and stops at the first set that finds the
			// ID. It returns null when no set has the ID or when no sets are registered.
			for ( int i = 0; indicator == null && i < _MissionSetUIList.Count; i++ )
			{
				indicator = _MissionSetUIList[i].FindMissionIndicatorByMissionID( missionID );
			}

			return indicator;
		}

		public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicator( MissionConfiguration mission )
		{
			return mission != null ? FindMissionIndicator( mission.MissionID ) : null;
		}

		public void StartGame()
		{
			// if the player level is lower than the recommended level ask him if he's sure he wants to start the mission
			bool startMissionAfterRecommendedPlayerLevelWarning = true;
			MissionConfiguration missionConfig = CurrentlySelectedMissionIndicator.GetCurrentMissionData();
			// The warning applies only when a recommended level of 1 or more is set and it exceeds
			// the player's level, e.g. recommended 10 with the player at 7. A recommendation of 0
			// never triggers it.
			if (missionConfig.RecommendedPlayerLevel >= 1 && missionConfig.RecommendedPlayerLevel > GameData.Get().PlayerDataHandler.Level)
			{
				if (GameData.Get().MissionDatabaseHandler.CanShowRecommendedLevelWarning())
				{
					// we never asked this question
					startMissionAfterRecommendedPlayerLevelWarning = false;
					// The warning is recorded as shown before the player answers, so declining
					// still counts. In that case the mission starts only from the confirm
					// callback, not from the code below.
					GameData.Get().MissionDatabaseHandler.OnShowRecommendedLevelWarning();    // We register that we have shown the warning.

					// ask
					MessageBoxScreen.Ask((String)_RecommendedLevelWarningString, MessageBoxScreen.MessageIconType.Warning, delegate() { MissionController.Get().StartMission( missionConfig ); }, null);
				}
			}
			
			// Still true when no warning was needed or the handler no longer allows showing it, so
			// the mission starts at once.
			if (startMissionAfterRecommendedPlayerLevelWarning)
			{
				MissionController.Get().StartMission( missionConfig );
			}
		}

		public void RegisterMissionSetUI( BuildingScreenHeadquartersMissionSet missionSetUI )
		{
			_MissionSetUIList.AddWithoutDuplicate( missionSetUI );

			// Removing the handler before adding it means a set that registers twice still calls
			// the handler only once per focus change.
			missionSetUI._OnFocusedMissionSet -= OnCurrentMissionSetChanged;
			missionSetUI._OnFocusedMissionSet += OnCurrentMissionSetChanged;
		}

		#region Screen events

		public override void OpenScreen()
		{
			base.OpenScreen();
		}

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			_CurrentlySelectedAct = 0;
			AfterGameModeChanged();
		}

		protected override void OnBeginClosing()
		{
			base.OnBeginClosing();
			_LastSelectedMissionIndicators.Clear();
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
			// Subscribed only while visible and removed again in OnBecameInvisible, so unlock/open
			// events update the button only while the screen is shown.
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened += OnMissionUnlockedOpened;
		}

		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			GameData.Get().MissionDatabaseHandler._OnMissionUnlockedOpened -= OnMissionUnlockedOpened;
		}

		#endregion

		#region Unity events

		protected override void Awake()
		{
			// A second instance logs an error and returns before its lookups, base.Awake and the
			// selection subscription, so Get keeps returning the first instance.
			if ( _Instance == null )
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError( TAG + "Instance already exists!" );
				return;
			}

			UpdateComponentsWithID();

			base.Awake();

			_CurrentlySelectedMissionIndicator = GetComponent<BuildingScreenHeadquartersCurrentlySelectedMission>();
			_CurrentlySelectedMissionIndicator._OnSelectedMissionIndicatorChanged += OnSelectedMissionIndicatorChanged;

		}

		protected override void Start()
		{
			base.Start();

			// Hooked in Start, after Awake has resolved the button through its component ID.
			_StartMissionButton.onClick.AddListener( StartGame );

		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();
		}

		public void SelectMissionIndicator( String missionId )
		{
			BuildingScreenHeadquartersMissionIndicatorRoot indicator = FindMissionIndicator( missionId );

			// The result is stored for the current act even when the lookup returns null.
			// AfterGameModeChanged then finds a null entry and falls back as if nothing had been
			// remembered.
			_LastSelectedMissionIndicators[_CurrentlySelectedAct] = indicator;

			if (indicator != null)
			{
				indicator.Select();
				indicator.MissionSetUI.PagingScrollRect.FastForwardMoveAnimation();
			}
		}

		protected void AfterGameModeChanged()
		{
			BuildingScreenHeadquartersMissionIndicatorRoot indicator = null;

			// Prefers the indicator remembered for the current act. Only for act 0 does it fall
			// back to the first not-completed mission, and with neither the current selection is
			// cleared.
			if (_LastSelectedMissionIndicators.ContainsKey(_CurrentlySelectedAct))
			{
				indicator = _LastSelectedMissionIndicators[_CurrentlySelectedAct];
			}

			if (indicator == null && _CurrentlySelectedAct == 0)
			{
				indicator = FindMissionIndicator( GameData.Get().MissionDatabaseHandler.FindFirstNotCompletedMission() );

				// Indicator may be not null but it could be deactivated (because of performance) - "inactive indicator".
				// We need to reset the indicator to null if it's deactivated otherwise
				// the Scrollrect will start from an arbitrary page.
				if (indicator != null && !indicator.gameObject.activeInHierarchy)
				{
					indicator = null;
				}
			}

			if ( indicator != null )
			{
				indicator.Select();
				indicator.MissionSetUI.PagingScrollRect.FastForwardMoveAnimation();
			}
			else
			{
				_CurrentlySelectedMissionIndicator.Unselect();
			}
		}

		#endregion

		#region Controllers

		private void GoToSoldierScreen( SoldierDataHandlerBase soldierData )
		{
			SoldierBuildingScreenBase.GetSoldierBuildingScreen( soldierData ).OpenScreen();
			CloseScreen();
		}

		private void OnSelectedMissionIndicatorChanged( BuildingScreenHeadquartersMissionIndicatorRoot currentMissionIndicator )
		{
			// Every selection change, including a cleared one, overwrites the remembered indicator
			// for the current act.
			_LastSelectedMissionIndicators[_CurrentlySelectedAct] = currentMissionIndicator;

			MissionConfiguration mission = (currentMissionIndicator != null) ? currentMissionIndicator.MissionData : null;
			bool startMissionLocked = (mission == null || mission.IsLocked);

			// The button is enabled only for an unlocked mission, and, when the flag is set, only
			// if that mission is also opened. For example, an unlocked but unopened mission with
			// the flag on gives a disabled button whose label still uses the unlocked text.
			_StartMissionButton.interactable = !startMissionLocked && (!_DisableStartMissionButtonWhenMissionNotOpened || mission.IsOpened());

			_StartMissionButtonLabel.text = Localisation.Get().GetString( startMissionLocked ? "HQ_START_MISSION_LOCKED" : "HQ_START_MISSION_UNLOCKED" );
		}

		private void OnCurrentMissionSetChanged( BuildingScreenHeadquartersMissionSet missionSetIndicator )
		{
			// Does nothing when the optional map name label was not resolved. A null set or null
			// set data clears the label.
			if ( _CurrentMapNameLabel != null )
			{
				if ( missionSetIndicator != null && missionSetIndicator.MissionSetData != null )
				{
					String missionSetName = (String)missionSetIndicator.MissionSetData._SetName;
					_CurrentMapNameLabel.text = missionSetName;
				}
				else
				{
					_CurrentMapNameLabel.text = String.Empty;
				}
			}
		}

		private void OnMissionUnlockedOpened( MissionConfiguration mission )
		{
			// Any mission being unlocked or opened re-evaluates the start button for the current
			// selection, whichever mission the event names.
			OnSelectedMissionIndicatorChanged( CurrentlySelectedMissionIndicator.GetCurrentMissionIndicatorRoot() );
		}

		#endregion
	}
}
