/*
 * Shows a button with the number of scrapyard scout missions whose rewards can be collected, and
 * opens the scrapyard screen when the button is clicked. Awake resolves the button and the text by
 * their component IDs and hooks up the click. Start subscribes to the scrapyard handler's finished
 * and cleared events and builds the display, and OnDestroy removes those subscriptions. Each event
 * recounts all slots instead of tracking single changes.
 */
namespace Our.UI {
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Serialization;

    public class FinishedScrapyardMissionButton : MonoBehaviour {
        private const string TAG = "FinishedScrapyardMissionButton: ";

        #region Components with ID

        /// <summary>
        /// Flag for whether the components with id in <c>this</c> object should be checked for errors, like duplicates.
        /// </summary>
        const bool CheckForErrors = true;

        /// <summary>
        /// Button that opens the scrapyard screen when there are finished missions.
        /// </summary>
        Button _FinishedMissionButton;

        /// <summary>
        /// Text showing the number of finished missions.
        /// </summary>
        Text _FinishedMissionsText;

        /// <summary>
        /// <see cref="NewRequiredComponentsWithID"/>
        /// </summary>
        NewRequiredComponentsWithID _NewComponentsWithID;

        #endregion

        #region Inspector values

        /// <summary>
        /// This string is the key passed to GetRegisteredComponent, so it has to match the ID under
        /// which the Button is registered.
        /// </summary>
        [SerializeField, RequiredComponentIDAttribute(typeof(Button), true)]
        protected string _FinishedMissionButtonComponentID = "finished_mission_button";

        [SerializeField, RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _FinishedMissionsTextComponentID = "finished_missions_text";

        #endregion

        #region Properties and variables

        /// <summary>
        /// Resolved on first use and then cached in the field.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID {
            get {
                if (_NewComponentsWithID == null) {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        #endregion

        #region private and proctected functions

        /// <summary>
        /// Updates the components with ID reference.
        /// </summary>
        private void UpdateComponentsWithID() {
            _FinishedMissionButton = NewComponentsWithID.GetRegisteredComponent<Button>(_FinishedMissionButtonComponentID);
            _FinishedMissionsText = NewComponentsWithID.GetRegisteredComponent<Text>(_FinishedMissionsTextComponentID);
        }

        protected void Awake() {
            // Components with ID
            UpdateComponentsWithID();

            // The components must be resolved before this line, because the listener is added to
            // the button that was found by its ID.
            _FinishedMissionButton.onClick.AddListener(OnFinishedMissionButtonClicked);
        }

        protected void Start() {
            ScrapyardBuildingDataHandler handler = GameData.Get().ScrapyardDataHandler;

            // The handler is fetched again in OnDestroy, so GameData.Get() must still return the
            // same handler there for these two listeners to be removed.
            handler._OnScoutMissionFinished += OnScoutMissionFinished;
            handler._OnScoutMissionCleared += OnScoutMissionCleared;

            RebuildGUI();
        }

        protected void OnDestroy() {
            ScrapyardBuildingDataHandler handler = GameData.Get().ScrapyardDataHandler;

            handler._OnScoutMissionFinished -= OnScoutMissionFinished;
            handler._OnScoutMissionCleared -= OnScoutMissionCleared;
        }

        protected void RebuildGUI() {
            int finishedMissions = 0;

            ScrapyardBuildingDataHandler handler = GameData.Get().ScrapyardDataHandler;

            // Example: with the building built, three slots, and rewards collectable from slots 0
            // and 2, the count is 2, so the button is shown with the text 2. A building that is
            // not built gives 0 and hides the button.
            if (handler.IsBuildingBuilt) {
                for (int i = 0; i < handler.GetOngoingScoutMissionSlotCount(); i++) {
                    if (handler.CanCollectRewardsFromMission(i)) {
                        finishedMissions++;
                    }
                }
            }


            // Show or hide GUI button icon and text bubble
            _FinishedMissionButton.gameObject.SetActive(finishedMissions > 0);

            // The text is set even when the count is 0 and the button is hidden.
            _FinishedMissionsText.text = finishedMissions.ToString();
        }

        private void OnFinishedMissionButtonClicked() {
            BuildingScreenScrapyard.Get().OpenScreen();
        }

        /// <summary>
        /// Both event handlers ignore the slot index and recount every slot.
        /// </summary>
        private void OnScoutMissionFinished(int ongoingMissionSlotIndex) {
            RebuildGUI();
        }

        private void OnScoutMissionCleared(int ongoingMissionSlotIndex) {
            RebuildGUI();
        }
        #endregion
    }
}
