using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A screen used for handling upgrade buildings on Military Grounds UI.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(UpgradedBuildingPropertiesGUI))]
	[RequireComponent(typeof(CurrencyValuesGUI))]
	public class MilitaryBaseUpgradeBuildingScreen : BaseUnityUIScreen
	{

		/// <summary>
		/// TAG name used in console printing. Used for debugging.
		/// </summary>
		private const string TAG = "MilitaryBaseUpgradeBuildingScreen: ";

		/// <summary>
		/// Component ID for the close button.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Button), optional: true)]
		private string _CloseButtonComponentID = "close_button";

		/// <summary>
		/// Component ID for the instant upgrade button.
		/// </summary>
		[RequiredComponentID(typeof(Button), optional: true)]
		[SerializeField]
		private string _InstantUpgradeButtonComponentID = "instant_upgrade_button";

		/// <summary>
		/// Component ID for the standard upgrade button.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Button), optional: true)]
		private string _UpgradeButtonComponentID = "upgrade_button";

		/// <summary>
		/// Component ID for the upgrade button label.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Text), optional: true)]
		private string _UpgradeButtonLabelComponentID = "upgrade_button_label";

		/// <summary>
		/// Component ID for the level indicator.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(IntegerValueIndicatorWithStatusAndIconUI), optional: true)]
		private string _NeededLevelIndicatorComponentID = "needed_level_indicator";

		/// <summary>
		/// Component ID for the cost label.
		/// </summary>
		[RequiredComponentID(typeof(Text), optional: true)]
		[SerializeField]
		private string _InstantUpgradeCostLabelComponentID = "instant_upgrade_cost_label";

		/// <summary>
		/// Component ID for the standard upgrade time label.
		/// </summary>
		[RequiredComponentID(typeof(Text), optional: true)]
		[SerializeField]
		private string _StandardUpgradeTimeLabelComponentID = "standard_upgrade_time_label";

		/// <summary>
		/// Component ID for the upgrade header text.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Text), optional: true)]
		private string _UpgradeHeaderTextComponentID = "upgrade_header_text";

		/// <summary>
		/// Component ID for the next level label.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Text), optional: true)]
		private string _NextLevelLabelComponentID = "next_level_label";

		/// <summary>
		/// Component ID for the next level building image GUI script.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(BuildingImageGui), optional: true)]
		private string _NextLevelBuildingImageGuiComponentID = "next_level_building_image_gui";

		/// <summary>
		/// Component ID for the building name label.
		/// </summary>
		[RequiredComponentID(typeof(Text), optional: true)]
		[SerializeField]
		private string _BuildingNameLabelComponentID = "building_name";

		/// <summary>
		/// Component ID for the parent holding unit icon gameobject.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Transform), optional: true)]
		private string _UnitIconParentComponentID = "unit_icon_parent";

		/// <summary>
		/// Component ID for the unit icon image.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Image), optional: true)]
		private string _UnitIconImageComponentID = "unit_icon_image";

		/// <summary>
		/// Component ID for the cover type icon image.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Image), optional: true)]
		private string _CoverTypeIconImageComponentID = "cover_type_image";

		/// <summary>
		/// Configuration for purchase window when user wants to instantly upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.
		/// </summary>
		[Tooltip("Configuration for purchase window when user wants to instantly upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.")]
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantUpgradePurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		/// <summary>
		/// Configuration for purchase window when user wants to instantly finish upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.
		/// </summary>
		[Tooltip("Configuration for purchase window when user wants to instantly finish upgrade building for hard currency. Don't set cost; it will be updated from current level configuration.")]
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantFinishUpgradePurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		/// <summary>
		/// Configuration for purchase window when user wants to instantly upgrade building for hard currency while another building is upgrading.
		/// This purchase will instantly finish both.
		/// Don't set cost; it will be updated from current level configuration.
		/// </summary>
		[Tooltip("Configuration for purchase window when user wants to instantly upgrade building for hard currency while another building is upgrading. This purchase will instantly finish both. Don't set cost; it will be updated from current level configuration.")]
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		/// <summary>
		/// The build building string.
		/// </summary>
		[SerializeField]
		private LocalisedString _BuildBuildingString = new LocalisedString();

		/// <summary>
		/// The upgrade building string.
		/// </summary>
		[SerializeField]
		private LocalisedString _UpgradeBuildingString = new LocalisedString();

		/// <summary>
		/// The upgrade header string.
		/// </summary>
		[SerializeField]
		private LocalisedString _UpgradeHeaderString = new LocalisedString("BUILDING_UPGRADE_HEADER");

		/// <summary>
		/// The close buttons.
		/// </summary>
		private List<UnityEngine.UI.Button> _CloseButtons;

		/// <summary>
		/// The instant upgrade button.
		/// </summary>
		private UnityEngine.UI.Button _InstantUpgradeButton;

		/// <summary>
		/// The upgrade button.
		/// </summary>
		private UnityEngine.UI.Button _UpgradeButton;

		/// <summary>
		/// The upgrade button label.
		/// </summary>
		private UnityEngine.UI.Text _UpgradeButtonLabel;

		/// <summary>
		/// The needed level indicator.
		/// </summary>
		private IntegerValueIndicatorWithStatusAndIconUI _NeededLevelIndicator;

		private UnityEngine.UI.Text _InstantUpgradeCostLabel;

		/// <summary>
		/// The standard upgrade time label.
		/// </summary>
		private UnityEngine.UI.Text _StandardUpgradeTimeLabel;

		/// <summary>
		/// The upgrade header text.
		/// </summary>
		private UnityEngine.UI.Text _UpgradeHeaderText;

		/// <summary>
		/// The next level label.
		/// </summary>
		private UnityEngine.UI.Text _NextLevelLabel;

		/// <summary>
		/// The next level building image GUI instance.
		/// </summary>
		private BuildingImageGui _NextLevelBuildingImageGui;

		private UnityEngine.UI.Text _BuildingNameLabel;

		/// <summary>
		/// The unit icon parent.
		/// </summary>
		private Transform _UnitIconParent;

		/// <summary>
		/// The unit icon image.
		/// </summary>
		private UnityEngine.UI.Image _UnitIconImage;

		/// <summary>
		/// The cover type icon image.
		/// </summary>
		private UnityEngine.UI.Image _CoverTypeIconImage;

		private NewRequiredComponentsWithID _NewComponentsWithID;
		private CurrencyValuesGUI _CurrencyValuesGUI;
		private UpgradedBuildingPropertiesGUI _UpgradedBuildingPropertiesGUI;



		/// <summary>
		/// The current building being upgraded (or built).
		/// </summary>
		private MilitaryBaseBuildingBase _CurrentBuilding;

		/// <summary>
		/// The current building data being upgraded (or built).
		/// </summary>
		private BuildingDataHandlerBase _CurrentBuildingData;

		/// <summary>
		/// Flag signifying that this screen requested an upgrade itself. Used to close the screen once the upgrade starts or finishes.
		/// </summary>
		private bool _RequestedUpgrade = false;

		/// <summary>
		/// Singleton instance of MilitaryBaseUpgradeBuildingScreen.
		/// </summary>
		private static MilitaryBaseUpgradeBuildingScreen _Instance;

		/// <summary>
		/// Getter for instance of the NewRequiredComponentsWithID object in the scene.
		/// </summary>
		/// <value>The components with ID.</value>
		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null) {
					// Created lazily, so this works even before Awake has run. GetOrAddComponent
					// adds the component if it is missing.
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID> ();
				}
				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Updates the components with ID.
		/// </summary>
		private void UpdateComponentsWithID ()
		{
			// All lookups happen once, in Awake. Components registered under these IDs later are
			// not picked up.
			_CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button> (_CloseButtonComponentID);
			_InstantUpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button> (_InstantUpgradeButtonComponentID);
			_UpgradeButton = NewComponentsWithID.GetRegisteredComponent<Button> (_UpgradeButtonComponentID);
			_UpgradeButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text> (_UpgradeButtonLabelComponentID);
			_NeededLevelIndicator = NewComponentsWithID.GetRegisteredComponent<IntegerValueIndicatorWithStatusAndIconUI> (_NeededLevelIndicatorComponentID);
			_InstantUpgradeCostLabel = NewComponentsWithID.GetRegisteredComponent<Text> (_InstantUpgradeCostLabelComponentID);
			_StandardUpgradeTimeLabel = NewComponentsWithID.GetRegisteredComponent<Text> (_StandardUpgradeTimeLabelComponentID);
			_UpgradeHeaderText = NewComponentsWithID.GetRegisteredComponent<Text> (_UpgradeHeaderTextComponentID);
			_NextLevelLabel = NewComponentsWithID.GetRegisteredComponent<Text> (_NextLevelLabelComponentID);
			_NextLevelBuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui> (_NextLevelBuildingImageGuiComponentID);
			_BuildingNameLabel = NewComponentsWithID.GetRegisteredComponent<Text> (_BuildingNameLabelComponentID);
			_UnitIconParent = NewComponentsWithID.GetRegisteredComponent<Transform> (_UnitIconParentComponentID);
			_UnitIconImage = NewComponentsWithID.GetRegisteredComponent<Image> (_UnitIconImageComponentID);
			_CoverTypeIconImage = NewComponentsWithID.GetRegisteredComponent<Image> (_CoverTypeIconImageComponentID);
		}

		/// <summary>
		/// Gets the instant upgrade purchase configuration for using Hard Currency.
		/// </summary>
		/// <value>The instant upgrade purchase configuration.</value>
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantUpgradePurchaseConfiguration {
			get {
				return _InstantUpgradePurchaseConfiguration;
			}
		}

		/// <summary>
		/// Gets the instant finish upgrade purchase configuration.
		/// </summary>
		/// <value>The instant finish upgrade purchase configuration.</value>
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantFinishUpgradePurchaseConfiguration {
			get {
				return _InstantFinishUpgradePurchaseConfiguration;
			}
		}

		/// <summary>
		/// Gets the instant finish and upgrade another building purchase configuration, when buildings already was upgrading.
		/// </summary>
		/// <value>The instant finish and upgrade another building purchase configuration.</value>
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration {
			get {
				return _InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration;
			}
		}

		/// <summary>
		/// Gets the current player level.
		/// </summary>
		/// <value>The current player level.</value>
		private int CurrentPlayerLevel { get { return GameData.Get ().PlayerDataHandler.Level; } }

		/// <summary>
		/// Gets the soldier building data handler.
		/// </summary>
		/// <remarks>
		/// Will return null if current building is not upgradeable with soldier.
		/// </remarks>
		/// <value>The soldier building data handler.</value>
		private ISoldierBuildingDataHandler SoldierBuildingDataHandler {
			get {
				return _CurrentBuildingData as ISoldierBuildingDataHandler;
			}
		}

		/// <summary>
		/// Gets the cover building data handler.
		/// </summary>
		/// <remarks>
		/// Will return null if current building is not upgradeable with cover.
		/// </remarks>
		/// <value>The cover building data handler.</value>
		private ICoverBuildingDataHandler CoverBuildingDataHandler {
			get {
				return _CurrentBuildingData as ICoverBuildingDataHandler;
			}
		}

		// Singleton getter for the MilitaryBaseUpgradeBuildingScreen.
		public static MilitaryBaseUpgradeBuildingScreen Get (){
			return _Instance;
		}

        /// <summary>
        /// Opens the screen with current building.
        /// </summary>
        /// <param name="building">Military Base building requesting upgrade.</param>
        /// <param name="buildingData">Data of the building requesting upgrade.</param>
        public void OpenScreen (MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
		{
			// Closing first runs OnBeginClosing, which unsubscribes from the old building data
			// before the fields are replaced.
			if (IsOpenedOrOpening) {
				CloseScreen ();
			}
			// The building and its data must both be set before OpenScreen, because OnBeginOpening
			// subscribes to _CurrentBuildingData and rebuilds the GUI from it.
			_CurrentBuilding = building;
			_CurrentBuildingData = buildingData;
			OpenScreen ();
		}

        /// <summary>
        /// Initializes the screen and performs sanity checks.
        /// </summary>
        protected override void Awake ()
		{
			// Only allow object initialization if there is no other object of same type in the scene.
			if (_Instance == null) {
				_Instance = this;
			} else {
				Debug.LogError (TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake ();

			UpdateComponentsWithID ();
			_CurrencyValuesGUI = gameObject.GetOrAddComponent<CurrencyValuesGUI> ();
			// The currency GUI uses the same fulfilled rule as the level indicator: maxed or
			// upgrading always counts as fulfilled.
			_CurrencyValuesGUI._GetValueStatus = GetNeededResourceValueStatus;
			_UpgradedBuildingPropertiesGUI = gameObject.GetOrAddComponent<UpgradedBuildingPropertiesGUI>();

			// Every component registered under the close-button ID gets the same listener.
			_CloseButtons.ForEach ((UnityEngine.UI.Button b) => {
				b.onClick.AddListener (OnCloseButtonClicked);
			});
			_InstantUpgradeButton.onClick.AddListener (OnInstantUpgradeButtonClicked);
			_UpgradeButton.onClick.AddListener (OnUpgradeButtonClicked);
		}

        /// <summary>
        /// Update remaining time and hard currency cost for instant steps.
        /// </summary>
        protected void Update ()
		{
			// This runs only while an upgrade is in progress. The remaining time and the
			// instant-finish cost are recomputed every frame; otherwise RebuildGUI sets the
			// labels.
			if (_CurrentBuildingData != null && _CurrentBuildingData.IsUpgrading) {
				// Rounded to whole seconds, so 12.6 seconds shows as 13.
				_StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatDynamic( Mathf.RoundToInt (_CurrentBuildingData.RemainingSecondsToUpgrade));
                _InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantFinishUpgradeHCCost().ToString();
			}
		}

        /// <summary>
        /// Begins the opening animation.
        /// </summary>
        protected override void OnBeginOpening ()
		{
			base.OnBeginOpening ();
			// The subscriptions live only between opening and closing, matching the removals in
			// OnBeginClosing.
			_CurrentBuildingData._OnBuildingUpgrading += OnBuildingUpgrading;
			_CurrentBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
			GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += OnSoftCurrencyChanged;
			GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;
			// A fresh open never inherits a pending request from an earlier session.
			_RequestedUpgrade = false;
			RebuildGUI();
		}

        /// <summary>
        /// Begins the closing animation.
        /// </summary>
        protected override void OnBeginClosing ()
		{
			base.OnBeginClosing ();
			_CurrentBuildingData._OnBuildingUpgrading -= OnBuildingUpgrading;
			_CurrentBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= OnSoftCurrencyChanged;
			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;
			_RequestedUpgrade = false;
		}

		/// <summary>
		/// Rebuilds the GUI.
		/// </summary>
		protected void RebuildGUI ()
		{
			int nextLevel;
			// At the maximum level, the current level is shown again instead of a level that does
			// not exist. For example, max 5 shows 5, while level 4 shows 5.
			if (_CurrentBuildingData.IsBuildingLevelMaximized) {
				nextLevel = _CurrentBuildingData.BuildingLevel;
			} else {
				nextLevel = _CurrentBuildingData.BuildingLevel + 1;
			}

			// Level data is fetched for the displayed level, so a maxed building shows its own
			// level's data.
			BuildingDataHandlerBase.BuildingLevelDataBase levelData = _CurrentBuildingData.GetBuildingLevelDataBase (nextLevel);

			_BuildingNameLabel.text = _CurrentBuildingData.BuildingName;
			UpdateLevelGUI (nextLevel);
			UpdateNeededResourcesGUI (levelData);
			UpdateButtonsGUI (levelData);

			// The soldier check comes first. A handler implementing both interfaces is shown as a
			// soldier building.
			if (SoldierBuildingDataHandler != null) {
				UpdateSoldierBuildingGUI ();
			} else if (CoverBuildingDataHandler != null) {
				UpdateCoverBuildingGUI ();
			} else {
				UpdateNonUnitBuildingGUI ();
			}
		}

		/// <summary>
		/// Updates the next level GUI to contain new information.
		/// </summary>
		/// <param name="nextLevel">Next level.</param>
		protected void UpdateLevelGUI (int nextLevel)
		{
			_NextLevelBuildingImageGui.SetBuilding (_CurrentBuilding, nextLevel);
			_NextLevelLabel.text = nextLevel.ToString ();
			_UpgradeHeaderText.text = _UpgradeHeaderString.Format (nextLevel);
		}


		/// <summary>
		/// Updates the needed resources GUI to contain new information.
		/// </summary>
		/// <param name="nextLevelData">Next level data.</param>
		protected void UpdateNeededResourcesGUI (BuildingDataHandlerBase.BuildingLevelDataBase nextLevelData)
		{

			int requiredLevel = nextLevelData._RequiredCommanderLevel;
			SoftCurrency requiredSoftCurrency;
			// A maxed building shows a zero soft currency cost instead of the level data's cost.
			if (_CurrentBuildingData.IsBuildingLevelMaximized) {
				requiredSoftCurrency = new SoftCurrency ();
			} else {
				requiredSoftCurrency = nextLevelData._StandardUpgradeCostConfig._SoftCurrencyCost;
			}

			_CurrencyValuesGUI.SetData (new CurrencyValues (requiredSoftCurrency));
			_UpgradedBuildingPropertiesGUI.SetData(_CurrentBuildingData);
			_UpgradedBuildingPropertiesGUI.DataChanged();

			// The required commander level is compared with the player's current level.
			_NeededLevelIndicator.SetValue (requiredLevel, GetNeededResourceValueStatus (requiredLevel, CurrentPlayerLevel));
		}

		/// <summary>
		/// Updates the buttons GUI.
		/// </summary>
		/// <param name="nextLevelData">Next level data.</param>
		protected void UpdateButtonsGUI (BuildingDataHandlerBase.BuildingLevelDataBase nextLevelData)
		{
			// An upgrade needs a non-maxed building and enough commander level. For example,
			// required 7 with player level 6 gives false.
			bool isPossible = !_CurrentBuildingData.IsBuildingLevelMaximized && !(nextLevelData._RequiredCommanderLevel > CurrentPlayerLevel);

			// While upgrading, the time label is left alone here. Update fills it with the
			// remaining time every frame.
			if (_CurrentBuildingData.IsBuildingLevelMaximized) {
				_InstantUpgradeCostLabel.text = 0.ToString ();
				_StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatStatic (0);
			} else if (_CurrentBuildingData.IsUpgrading) {
				// An upgrade already running shows the cost to finish it, not the cost to start a
				// new one.
				_InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantFinishUpgradeHCCost().ToString();
			} else {
				_InstantUpgradeCostLabel.text = _CurrentBuildingData.CalcInstantUpgradeHCCost().ToString();
				_StandardUpgradeTimeLabel.text = GenericTimeFormatter.FormatStatic (nextLevelData._BuildTime);
			}

			// The instant button stays usable during an upgrade, so it can finish it.
			_InstantUpgradeButton.interactable = isPossible;
			// A normal upgrade cannot start while one is running.
			_UpgradeButton.interactable = isPossible && !_CurrentBuildingData.IsUpgrading;
			// A building that is not built yet is labelled as a build rather than an upgrade.
			_UpgradeButtonLabel.text = (string)(!_CurrentBuildingData.IsBuildingBuilt ? _BuildBuildingString : _UpgradeBuildingString);
		}

		/// <summary>
		/// Updates the soldier building GUI.
		/// </summary>
		protected void UpdateSoldierBuildingGUI ()
		{
			_UnitIconParent.gameObject.SetActive (true);
			_UnitIconImage.sprite = SoldierBuildingDataHandler.SoldierDataHandler.SoldierStandardSprite;
			_CoverTypeIconImage.gameObject.SetActive (false);
			// The sprite is cleared as well as hidden, so a later cover building does not briefly
			// show a stale icon.
			_CoverTypeIconImage.sprite = null;
		}

		/// <summary>
		/// Updates the cover building GUI.
		/// </summary>
		protected void UpdateCoverBuildingGUI ()
		{
			_UnitIconParent.gameObject.SetActive(true);
			_UnitIconImage.sprite = CoverBuildingDataHandler.CoverDataHandler.CoverSprite;
			_CoverTypeIconImage.gameObject.SetActive(true);
			_CoverTypeIconImage.sprite = CoverBuildingDataHandler.CoverDataHandler.CoverTypeSprite;
		}

		/// <summary>
		/// Updates the non unit building GUI.
		/// </summary>
		protected void UpdateNonUnitBuildingGUI ()
		{
			_UnitIconParent.gameObject.SetActive (false);
			_UnitIconImage.sprite = null;
			_CoverTypeIconImage.gameObject.SetActive(false);
			_CoverTypeIconImage.sprite = null;
		}

        /// <summary>
        /// Determines whether a needed value is shown as fulfilled.
        /// </summary>
        /// <returns><c>true</c> if the building is maxed out or upgrading, or the value does not exceed the user's value; otherwise, <c>false</c>.</returns>
        /// <param name="value">Value to compare against. The value from some certain building data.</param>
        /// <param name="currentUserValue">Current user value.</param>
        private bool GetNeededResourceValueStatus (int value, int currentUserValue)
		{
			// While maxed or upgrading, requirements always show as met. Otherwise a value counts
			// as met when it does not exceed the player's value; for example, 5 against 5 is met.
			return _CurrentBuildingData.IsBuildingLevelMaximized || _CurrentBuildingData.IsUpgrading || value <= currentUserValue;
		}

        #region UI callbacks and listeners

        /// <summary>
        /// Callback for when the close button is clicked.
        /// </summary>
        private void OnCloseButtonClicked ()
		{
			CloseScreen ();
		}

		/// <summary>
		/// Callback for when the instant upgrade button is clicked.
		/// </summary>
		private void OnInstantUpgradeButtonClicked ()
		{
			// The same button either finishes a running upgrade or performs the whole upgrade
			// instantly, depending on the current state.
			if (_CurrentBuildingData.IsUpgrading) {
				// The flag is set before the call, because the data may raise its events
				// synchronously inside it.
				_RequestedUpgrade = true;
				_CurrentBuildingData.InstantFinishUpgrade ();
			} else {
				_RequestedUpgrade = true;
				_CurrentBuildingData.InstantUpgradeBuilingLevel ();
			}
		}

		/// <summary>
		/// Callback for when the normal upgrade button is clicked.
		/// </summary>
		private void OnUpgradeButtonClicked ()
		{
			_RequestedUpgrade = true;
			_CurrentBuildingData.UpgradeBuilingLevel ();
		}

		/// <summary>
		/// Callback for upgrading building data.
		/// </summary>
		/// <param name="remainingSeconds">Remaining seconds.</param>
		private void OnBuildingUpgrading (float remainingSeconds)
		{
			// The screen closes only when it asked for the upgrade itself. Changes from elsewhere
			// just refresh the display.
			if (_RequestedUpgrade) {
				_RequestedUpgrade = false;
				CloseScreen ();
			}
			RebuildGUI ();
		}

		/// <summary>
		/// Callback for building level changed in building data.
		/// </summary>
		/// <param name="buildingName">Building name.</param>
		/// <param name="newBuildingLevel">New building level.</param>
		/// <param name="oldBuildingLevel">Old building level.</param>
		private void OnBuildingLevelChanged (string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			// The same close rule as for upgrade start. An instant upgrade may report through the
			// level change instead.
			if (_RequestedUpgrade) {
				_RequestedUpgrade = false;
				CloseScreen ();
			}
			RebuildGUI ();
		}

		/// <summary>
		/// Callback for the player data of changed soft currency.
		/// </summary>
		/// <param name="newCurrencyValue">New currency value.</param>
		/// <param name="oldCurrencyValue">Old currency value.</param>
		private void OnSoftCurrencyChanged (SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
		{
			// Any soft currency change can alter affordability, so the whole GUI is rebuilt.
			RebuildGUI ();
		}

		/// <summary>
		/// Callback for the player level changed in player data.
		/// </summary>
		/// <param name="newLevel">New level.</param>
		/// <param name="oldLevel">Old level.</param>
		private void OnPlayerLevelChanged (int newLevel, int oldLevel)
		{
			// A new player level can unlock or lock the upgrade, so button states are recomputed.
			RebuildGUI ();
		}

		#endregion

	}
}
