/*
 * Shows one of the scrapyard's scout missions and handles its button. If a scout is on the
 * mission, the button hands this indicator to the parent selected-mission panel; otherwise it
 * tries to send a scout. The mission panel is filled from MissionData. It is refilled on every
 * scrapyard mission start, finish or clear while the object is enabled, and again whenever the
 * object is re-enabled after Start. Handlers are added in OnEnable and removed in OnDisable, so a
 * disabled indicator misses updates until it is enabled again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// One of the scrapyard's scout missions on its screen: its button sends a free scout on the
	/// mission, or, with a scout on it, selects it (collecting its rewards once it is over).
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenScrapyardMissionIndicator : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "BuildingScreenScrapyardMissionIndicator: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[Tooltip("Index of the mission in the scrapyard's scout missions.")]
		[SerializeField]
		private int _ScoutMissionIndex = 0;

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _MissionButtonComponentID = "mission_button";

		[RequiredComponentID(typeof(ScrapyardScoutMissionDataGui), true)]
		[SerializeField]
		private string _MissionDataGuiComponentID = "mission_data_gui";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private NewRequiredComponentsWithID _NewComponentsWithID;

		private bool _Started = false;

		#endregion // Fields -> Private

		#region Properties -> Public

		/// <summary>
		/// The mission, with the slot of the scout on it if there is one.
		/// </summary>
		public ScrapyardScoutMissionDataGui.MissionData MissionData
		{
			get
			{
				ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
				// _ScoutMissionIndex must be a valid index into _ScoutMissions.
				ScrapyardBuildingDataHandler.ScoutMissionData mission = scrapyard._ScoutMissions[_ScoutMissionIndex];
				// -1 means no scout is on this mission. The loop stops at the first slot holding
				// this mission: with the mission in slot 1 of 3, it sets 1 and ends before
				// checking slot 2.
				int ongoingMissionIndex = -1;

				for (int slot = 0; slot < scrapyard.GetOngoingScoutMissionSlotCount() && ongoingMissionIndex < 0; ++slot) {
					if (scrapyard.GetOngoingScoutMissionData(slot) == mission) {
						ongoingMissionIndex = slot;
					}
				}
				// Each read builds a new value from the scrapyard's current state, so it is never
				// stale.
				return new ScrapyardScoutMissionDataGui.MissionData(mission, ongoingMissionIndex);
			}
		}

		#endregion // Properties -> Public

		#region Properties -> Protected

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		#endregion // Properties -> Protected

		#region Unity Methods

		protected void Awake()
		{
			// The listener is added once here, not in OnEnable, so re-enabling does not add it
			// twice.
			NewComponentsWithID.GetRegisteredComponent<Button>(_MissionButtonComponentID).onClick.AddListener(OnMissionButtonClicked);
		}

		/// <summary>
		/// The mission panel below wakes after this object's first OnEnable, so the first fill waits for Start.
		/// </summary>
		protected void Start()
		{
			_Started = true;
			RebuildGUI();
		}

		protected void OnEnable()
		{
			ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
			scrapyard._OnScoutMissionStarted += OnScoutMissionChanged;
			scrapyard._OnScoutMissionFinished += OnScoutMissionChanged;
			scrapyard._OnScoutMissionCleared += OnScoutMissionChanged;

			// Events raised while disabled were not received, so a re-enable refills the panel.
			if (_Started) {
				RebuildGUI();
			}
		}

		protected void OnDisable()
		{
			ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
			scrapyard._OnScoutMissionStarted -= OnScoutMissionChanged;
			scrapyard._OnScoutMissionFinished -= OnScoutMissionChanged;
			scrapyard._OnScoutMissionCleared -= OnScoutMissionChanged;
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void RebuildGUI()
		{
			NewComponentsWithID.GetRegisteredComponent<ScrapyardScoutMissionDataGui>(_MissionDataGuiComponentID).SetData(MissionData, true);
		}

		private void OnMissionButtonClicked()
		{
			// A valid slot means a scout is on the mission, so the button selects it instead of
			// sending another scout.
			if (MissionData._OngoingMissionIndex.IsValidIndex()) {
				GetComponentInParent<BuildingScreenScrapyardSelectedMissionIndicator>().SelectAndCollectRewardsIfPossible(this);
			}
			else if (!GameData.Get().ScrapyardDataHandler.StartScoutMission(_ScoutMissionIndex)) {
				SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SCRAPYARD_NO_FREE_SCOUT"));
			}
		}

		/// <summary>
		/// The slot index is ignored: any mission change may move or free this mission's slot, so
		/// the whole panel is refilled.
		/// </summary>
		private void OnScoutMissionChanged(int ongoingMissionSlotIndex)
		{
			RebuildGUI();
		}

		#endregion // Methods -> Private
	}
}
