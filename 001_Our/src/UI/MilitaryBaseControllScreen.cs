using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

    namespace Our.UI
    {
        /// <summary>
        /// Screen for controlling military base UI.
        /// </summary>
		[RequireComponent (typeof(NewRequiredComponentsWithID))]
		public class MilitaryBaseControllScreen : BaseUnityUIScreen
		{

			/// <summary>
			/// TAG name used in console printing. Used for debugging.
			/// </summary>
			private const string TAG = "MilitaryBaseControllScreen: ";

			/// <summary>
			/// Singleton instance of MilitaryBaseControllScreen.
			/// </summary>
			private static MilitaryBaseControllScreen _Instance;

			/// <summary>
			/// Getter for IDComponents (type NewRequiredComponentsWithID), storing components from the UI for easy access
			/// </summary>
			private NewRequiredComponentsWithID IDComponents {
				get {
					return GetComponent<NewRequiredComponentsWithID> ();
				}
			}

			/// <summary>
			/// The defense map button component's ID
			/// </summary>
			[SerializeField]
			[RequiredComponentID (typeof(Button))]
			protected string _DefenseMapButtonID = "DefenseMapButton";

			/// <summary>
			/// The base map button component's ID
			/// </summary>
			[RequiredComponentID (typeof(Button))]
			[SerializeField]
			protected string _BaseMapButtonID = "BaseMapButton";

			/// <summary>
			/// The save button component's ID
			/// </summary>
			[RequiredComponentID (typeof(Button))]
			[SerializeField]
			protected string _SaveButtonID = "SaveButton";

			/// <summary>
			/// The clear button component's ID
			/// </summary>
			[SerializeField]
			[RequiredComponentID (typeof(Button))]
			protected string _ClearButtonID = "ClearButton";

			/// <summary>
			/// The evaluate button component's ID
			/// </summary>
			[RequiredComponentID (typeof(Button))]
			[SerializeField]
			protected string _EvaluateButtonID = "EvaluateButton";

			/// <summary>
			/// The start battle button component's ID
			/// </summary>
			[RequiredComponentID (typeof(Button))]
			[SerializeField]
			protected string _StartBattleButtonID = "StartBattleButton";

			/// <summary>
			/// The defense editor UI parent for control buttons.
			/// </summary>
			[SerializeField]
			[RequiredComponentID (typeof(RectTransform))]
			protected string _DefenseEditorUIParent = "DefenseEditorUIParent";

			/// <summary>
			/// String holding player defences in a serialized format so that it can be cheaply stored and accessed quickly.
			/// </summary>
			private string _LastPlayerSerializedDefenses = string.Empty;

			// Singleton get method for MilitaryBaseControllScreen.
			public static MilitaryBaseControllScreen Get(){
				return _Instance;
			}

        /// <summary>
        /// Basic construction
        /// </summary>
        protected override void Awake()
			{
				// Only allow object initialization if there is no other object of same type in the scene.
				if (_Instance == null) {
					// The first instance becomes the one Get returns. A later duplicate logs an
					// error and returns before base.Awake, so it skips base initialization.
					_Instance = this;
				} else {
					Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
					return;
				}

			base.Awake ();

			}

			/// <summary>
			/// Initializes the screen and toggles the states of its UI buttons according to game conditions.
			/// </summary>
			private void Start ()
			{
				// The level-changed handler is attached only while the workshop is missing. If it
				// is already built, the button is enabled straight away.
				if (GameData.Get ().WorkshopBuildingDataHandler.IsBuildingBuilt) {
					EnableButton (_DefenseMapButtonID, OnDefenseMapButtonClicked);
				} else {
					DisableButton (_DefenseMapButtonID);
					GameData.Get ().WorkshopBuildingDataHandler._OnBuildingLevelChanged += OnWorkshopBuilt;
				}

				DisableButton (_BaseMapButtonID);
				DisableButton (_SaveButtonID);
				DisableButton (_ClearButtonID);
				DisableButton (_EvaluateButtonID);
				DisableButton (_StartBattleButtonID);
				EnableDefenseControlsUIParent (false);

				// Subscribed in Start rather than Awake, so MilitaryBaseController.Get must return
				// an instance by the time Start runs.
				MilitaryBaseController.Get ().OnBaseModeChanged += OnBaseModeChanged;
			}

			/// <summary>
			/// Destroys the screen and stops button-based events from executing.
			/// </summary>
			protected override void OnDestroy ()
			{
				MilitaryBaseController.Get ().OnBaseModeChanged -= OnBaseModeChanged;
				// Removing a handler that was never added does nothing, so this is fine when the
				// workshop was already built in Start.
				GameData.Get ().WorkshopBuildingDataHandler._OnBuildingLevelChanged -= OnWorkshopBuilt;

				// Disabling also strips every onClick listener, so the buttons cannot call back
				// into this screen after it is gone.
				DisableButton (_DefenseMapButtonID);
				DisableButton (_BaseMapButtonID);
				DisableButton (_SaveButtonID);
				DisableButton (_ClearButtonID);
				DisableButton (_EvaluateButtonID);
				DisableButton (_StartBattleButtonID);
			}

		//! Princip : Observer
		/// <summary>
		/// Enables the defense-map button once the workshop has been built.
		/// </summary>
		/// <param name="buildingName">The name of the workshop in the building database</param>
		/// <param name="newBuildingLevel">The workshop's current level</param>
		/// <param name="oldBuildingLevel">The workshop's old level if levelled up</param>
		private void OnWorkshopBuilt (string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			// The level-changed event fires on any workshop level change, so the built state is
			// checked again here.
			if (GameData.Get ().WorkshopBuildingDataHandler.IsBuildingBuilt) {
				GameData.Get ().WorkshopBuildingDataHandler._OnBuildingLevelChanged -= OnWorkshopBuilt;
				EnableButton (_DefenseMapButtonID, OnDefenseMapButtonClicked);
			}
		}
		//! Princip : Observer end

		/// <summary>
		/// Switches UI's visibility for defenses control object.
		/// </summary>
		private void EnableDefenseControlsUIParent (bool enable)
			{
				// There is no null check here, unlike the button helpers. The
				// DefenseEditorUIParent ID must be registered.
				RectTransform uiParent = IDComponents.GetRegisteredComponent<RectTransform> (_DefenseEditorUIParent);
				uiParent.gameObject.SetActive (enable);
			}

			/// <summary>
			/// Enables a particular screen-based UI button, adding an appropriate listener for the button and finally showing it to the player.
			/// </summary>
			/// <param name="ID">ID of the UI button to enable.</param>
			/// <param name="callbackDelegate">Callback delegate for the UI data item.</param>
			private void EnableButton (string ID, System.Action callbackDelegate)
			{
				Button button = IDComponents.GetRegisteredComponent<Button> (ID);
				if (button != null) {
					// AddListener adds one more listener on every call. Each EnableButton must be
					// preceded by a DisableButton (which clears all listeners), or one click fires
					// the callback more than once.
					UnityEngine.Events.UnityAction unityDelegate = new UnityEngine.Events.UnityAction (callbackDelegate);
					button.onClick.AddListener (unityDelegate);
					button.gameObject.SetActive (true);
				}
			}

			/// <summary>
			/// Activates the specified control button.
			/// </summary>
			/// <param name="ID">Control button's ID.</param>
			private void ActivateButton (string ID)
			{
				Button button = IDComponents.GetRegisteredComponent<Button> (ID);
				if (button != null) {
					button.interactable = true;
				}
			}
			
			/// <summary>
			/// Deactivates the specified control button.
			/// </summary>
			/// <param name="ID">Control button's ID.</param>
			private void DeactivateButton (string ID)
			{
				Button button = IDComponents.GetRegisteredComponent<Button> (ID);
				if (button != null) {
					button.interactable = false;
				}
			}

			/// <summary>
			/// Disable the specified defense grid control button, remvoving the callback delegate in case the object is not destroyed immediately.
			/// Then finally set it as inactive.
			/// </summary>
			/// <param name="ID">Control button's ID.</param>
			private void DisableButton (string ID)
			{
				Button button = IDComponents.GetRegisteredComponent<Button> (ID);
				if (button != null) {
					// Remove the listeners incase the game object is never destroyed.
					button.onClick.RemoveAllListeners ();
					// Hide the button.
					button.gameObject.SetActive (false);
				}
			}

			/// <summary>
			/// Callback for when save button is clicked.
			/// The defenses are saved to player data.
			/// </summary>
			private void OnSaveButtonClicked ()
			{
				// The out value becomes the new baseline. ConfirmDefenseEditorChanges then sees no
				// difference until the grid is edited again.
				DefenseGrid.SavePlayerDefenses (out _LastPlayerSerializedDefenses);
				AnalyticsEventSender.Get().SendDefenseEditorEmplacementsUsed(_LastPlayerSerializedDefenses);
			}


			/// <summary>
			/// Callback for when clear button is clicked.
			/// </summary>
			private void OnClearButtonClicked ()
			{
				// Clearing the emplacements refunds nothing by itself, so command points are
				// topped up right after.
				DefenseGrid.ClearGridEmplacements ();
				ReplenishCommandPoints();
			}

			/// <summary>
			/// Increases the available command points to maximum amount.
			/// </summary>
			private void ReplenishCommandPoints ()
			{
				// Requests ten times the maximum. For example, a maximum of 20 passes 200.
				CombatSceneController.Get ().IncreaseCommandPoints (CombatSceneController.Get ().MaximumCommandPoints * 10);
			}

			/// <summary>
			/// Switches base map mode to defense.
			/// </summary>
			private void OnDefenseMapButtonClicked ()
			{
				// The buttons are not switched here. That happens in OnBaseModeChanged, which is
				// subscribed to the controller's mode change.
				MilitaryBaseController.Get ().BaseMode = MilitaryBaseController.MilitaryBaseMode.BaseDefense;
				AnalyticsEventSender.Get().SendDefenseEditorEntered();
			}

			/// <summary>
			/// Switches base map mode to military base.
			/// </summary>
			/// <remarks>
			/// If changes to defenses have not been saved, there is a dialog box asking if user would wish to save. If not the map is switched to military base instead.
			/// </remarks>
			private void OnBaseMapButtonClicked ()
			{
				ConfirmDefenseEditorChanges (SwitchToBaseMap);
			}

			//! a Princip : Observer
			/// <summary>
			/// Callback when base mode has changed, resetting the UI and defensive grid elements as per the game settings.
			/// </summary>
			/// <param name="newMode">New game mode.</param>
			/// <remarks>
			/// Sets the necessary UI elements visible to the user, carrying out this setting from the UI script itself.
			/// </remarks>
			private void OnBaseModeChanged (MilitaryBaseController.MilitaryBaseMode newMode)
			{
				if (newMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense) {

					// The defense-map button is hidden and its listener removed while editing.
					// Only the base-map button leads back.
					DisableButton (_DefenseMapButtonID);
					EnableDefenseControlsUIParent (true);
					EnableButton (_BaseMapButtonID, OnBaseMapButtonClicked);
					EnableButton (_SaveButtonID, OnSaveButtonClicked);
					EnableButton (_ClearButtonID, OnClearButtonClicked);
					EnableButton (_StartBattleButtonID, OnStartBattleButtonClicked);
					EnableButton (_EvaluateButtonID, OnEvaluateButtonClicked);

					// Affordability is checked once, on entering defense mode. EvaluateDefense
					// checks again before spending.
					if (CanStartDefensesEvaluation ()) {
						ActivateButton (_EvaluateButtonID);
					} else {
						DeactivateButton (_EvaluateButtonID);
					}

					// Points are refilled before the saved layout is loaded. The load's out value
					// sets the baseline, so an untouched layout needs no confirmation.
					ReplenishCommandPoints ();
					DefenseGrid.LoadPlayerDefenses (out _LastPlayerSerializedDefenses);
				} else if (newMode == MilitaryBaseController.MilitaryBaseMode.MilitaryBase) {
					// Clearing the baseline drops the previous session's saved layout. The next
					// entry to defense mode sets it again.
					_LastPlayerSerializedDefenses = string.Empty;
					// The defense-map button comes back only if the workshop is built, matching
					// Start.
					if (GameData.Get ().WorkshopBuildingDataHandler.IsBuildingBuilt) {
						EnableButton (_DefenseMapButtonID, OnDefenseMapButtonClicked);
					}
					DisableButton (_BaseMapButtonID);
					DisableButton (_SaveButtonID);
					DisableButton (_ClearButtonID);
					DisableButton (_EvaluateButtonID);
					DisableButton (_StartBattleButtonID);
					EnableDefenseControlsUIParent (false);
				}
			}

			/// <summary>
			/// Callback for when start battle button is clicked.
			/// </summary>
			private void OnStartBattleButtonClicked ()
			{
				// The analytics event is sent on the click, before the player answers any save
				// prompt.
				ConfirmDefenseEditorChanges (StartBattle);
				AnalyticsEventSender.Get().SendDefenseEditorFindNewOpponent();
			}

			/// <summary>
			/// Callback for when evaluate button is clicked.
			/// </summary>
			private void OnEvaluateButtonClicked ()
			{
				// The analytics event is sent even if the player cannot afford the evaluation and
				// nothing starts.
				ConfirmDefenseEditorChanges (EvaluateDefense);
				AnalyticsEventSender.Get().SendDefenseEditorEvaluationStarted();
			}
			//! a Princip : Observer end

			/// <summary>
			/// Confirms the player's defense editor changes.
			/// </summary>
			/// <param name="action">Action to run after the player has answered, or right away if nothing changed.</param>
			/// <remarks>
			/// Compares the current defenses with the last saved ones and asks the player whether to save them if they differ.
			/// </remarks>
			private void ConfirmDefenseEditorChanges (System.Action action)
			{
				// Exact string comparison against the last saved or loaded layout. Any difference
				// in the serialized form counts as a change.
				bool requiresConfirmation = DefenseGrid.SerializeCurrentDefensesToString () != _LastPlayerSerializedDefenses;
				if (requiresConfirmation) {
					// Both answers run the action. The first answer saves before running it, the
					// second runs it without saving.
					MessageBoxScreen.Ask (Localisation.Get ().GetString ("SAVE_CHANGED_DEFENSE_DATA"),
										MessageBoxScreen.MessageIconType.Warning,
										() => { SaveChangesAndRunAction (action); },
										() => { action.Invoke (); }
									);
				} else {
					action.Invoke ();
				}
			}
			/// <summary>
			/// Saves modifications and runs given action.
			/// </summary>
			/// <param name="action">Action delegate.</param>
			private void SaveChangesAndRunAction (System.Action action)
			{
				// The save must finish before the action runs, since the action can leave the
				// editor or load another scene.
				OnSaveButtonClicked ();
				action.Invoke ();
			}


			/// <summary>
			/// Switches base map to military base mode.
			/// </summary>
			private void SwitchToBaseMap ()
			{
				MilitaryBaseController.Get ().BaseMode = MilitaryBaseController.MilitaryBaseMode.MilitaryBase;
			}

			/// <summary>
			/// Starts a combat multiplayer battle.
			/// </summary>
			private void StartBattle ()
			{
				// An online battle needs a signed-in cloud session. Otherwise a warning is shown
				// and the mode stays unchanged.
				if (Cloud.Get ().IsAuthenticated ()) {
					MilitaryBaseController.Get ().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
				} else {
					CloudBusyPopupScreen.Get ().ShowNotSignedInWarning (OnNotSignedInWarningCanceled);
				}
			}

			/// <summary>
			/// Empty action when a not signed in warning was canceled.
			/// </summary>
			private void OnNotSignedInWarningCanceled ()
			{
				// noop.
			}
					
	


			/// <summary>
			/// Checks if defense evaluation can start checking against player's currency amount. The evaluation costs one Hard Currency to start a match.
			/// </summary>
			/// <returns><c>true</c> if defenses evaluation can start; otherwise, <c>false</c>.</returns>
			private bool CanStartDefensesEvaluation ()
			{
				// Evaluation costs exactly one hard currency unit.
				return GameData.Get ().PlayerDataHandler.CanSpendHardCurrency (1);
			}

			/// <summary>
			/// Evaluates the defense. Also applies the cost on player data of starting this evaluation.
			/// </summary>
			private void EvaluateDefense ()
			{
				// Checked again because currency can change between showing the button and the
				// player confirming the dialog.
				if (CanStartDefensesEvaluation ()) {
					// The currency is spent before the scene load starts.
					GameData.Get ().PlayerDataHandler.SpendHardCurrency (1);
					App.Get ().LoadLevel ("combat_multiplayer");
				}
			}

	}
}
