using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


namespace Our.UI
{
    /// <summary>
    /// Soldier building screen base.
    /// Contains common fields and function used by other building screen with a soldier data.
    /// </summary>
    public abstract class SoldierBuildingScreenBase : BuildingScreenBase, IComponentWithGameDataWithSkillTree
    {
        #region STATIC VARS.
        const string TAG = "SoldierBuildingScreenBase: ";


        // REQUIRED COMPONENTS WITH ID.
        [RequiredComponentIDAttribute(typeof(Text), true)]
        [SerializeField] protected string _BuildingCapacityComponentID = "building_capacity_label";
        [RequiredComponentIDAttribute(typeof(Text), true)]
        [SerializeField] protected string _EliteStatusLabelComponentID = "elite_status_label";
        /// <summary>
        /// These IDs are serialized, so the scene's value overrides the default shown here.
        /// </summary>
        [RequiredComponentIDAttribute(typeof(Button), true)] [SerializeField] protected string _PurchaseEliteStatusButtonComponentID = "purchase_elite_status_button";
        [RequiredComponentIDAttribute(typeof(Text), true)]
        [SerializeField] protected string _UnitNameTextComponentID = "unit_name_text";
        [RequiredComponentIDAttribute(typeof(Image), true)]
        [SerializeField] protected string _UnitImageTextComponentID = "unit_image";


        /// <summary>
        /// Stores reference to soldier building screen accessible by soldier data handler.
        /// </summary>
        static Dictionary<SoldierDataHandlerBase, SoldierBuildingScreenBase> _SoldierBuildingScreens = new Dictionary<SoldierDataHandlerBase, SoldierBuildingScreenBase>();
        #endregion

        #region PROPERTIES.
        #region IComponentWithGameDataWithSkillTree IMPLEMENTATION.
        IGameDataWithSkillTree IComponentWithGameDataWithSkillTree.GameDataWithSkillTree
        {
            get { return SoldierData; }
        }
        #endregion

        #region REQUIRED COMPONENTS WITH ID.
        // UI components.
        Text _BuildingCapacityLabel;
        Text _EliteStatusLabel;         // The elite status of this soldier types, 'standard' or 'elite'.
        Button _PurchaseEliteStatusButton;
        Text _UnitName;
        Image _UnitImage;
        [SerializeField] Sprite _UnitImageSprite;
        /// <summary>
        /// Only the name and image lookups are skipped when their ID is empty; the capacity, status
        /// and purchase-button IDs are always looked up.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _BuildingCapacityLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingCapacityComponentID);
            _EliteStatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_EliteStatusLabelComponentID);
            _PurchaseEliteStatusButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseEliteStatusButtonComponentID);
            if (!string.IsNullOrEmpty(_UnitNameTextComponentID))
                _UnitName = NewComponentsWithID.GetRegisteredComponent<Text>(_UnitNameTextComponentID);
            if (!string.IsNullOrEmpty(_UnitImageTextComponentID))
                _UnitImage = NewComponentsWithID.GetRegisteredComponent<Image>(_UnitImageTextComponentID);
        }
        #endregion

        /// <summary>
        /// Gets the soldier data type ID.
        /// </summary>
        /// <value>The soldier data type I.</value>
        public string SoldierGameDataTypeID
        {
            get { return SoldierData.GameDataTypeID; }
        }

        /// <summary>
        /// Override the building data getter to get the building data of the corresponding soldier type.
        /// </summary>
        /// <value>The building data.</value>
        public override BuildingDataHandlerBase BuildingDataBase
        {
            get { return SoldierData.BuildingDataHandler; }
        }

        /// <summary>
        /// Derived classes must implement this instead.
        /// </summary>
        public abstract SoldierDataHandlerBase SoldierData { get; }

        /// <summary>
        /// Gets the building info elite status based on whether elite soldier has already been unlocked or not.
        /// </summary>
        /// <value>The building info elite status.</value>
        public override BuildingInfoDataEliteStatus BuildingInfoEliteStatus
        {
            // A unit with elite still locked always reports Standard, even when
            // CanUnlockEliteStatus would return false.
            get { return SoldierData.SkillTree.EliteStatusUnlocked ? BuildingInfoDataEliteStatus.Elite : BuildingInfoDataEliteStatus.Standard; }
        }
        #endregion

        #region METHODS.
        /// <summary>
        /// Gets the soldier building screen instance based on soldier data handler.
        /// </summary>
        /// <returns>The soldier building screen.</returns>
        /// <param name="soldierDataHandler">Soldier data handler.</param>
        public static SoldierBuildingScreenBase GetSoldierBuildingScreen(SoldierDataHandlerBase soldierDataHandler)
        {
            // The indexer throws KeyNotFoundException when no screen has run Awake for this
            // handler, or after it is destroyed.
            return _SoldierBuildingScreens[soldierDataHandler];
        }

        /// <summary>
        /// Can also be run from the inspector context menu, so it fetches components again before
        /// it sets the sprite.
        /// </summary>
        [ContextMenu("Update Unit Image")]
        public void UpdateUnitImage()
        {
            UpdateComponentsWithID();

            if (_UnitImage != null && _UnitImageSprite != null)
                _UnitImage.sprite = _UnitImageSprite;
        }

        /// <summary>
        /// Tries the close screen, override since there's nested screen upgrade.
        /// </summary>
        public bool TryCloseScreen()
        {
            // Always reports success; SoldierCurrentHealthStatusUI opens the hospital only when
            // this returns true.
            CloseScreen();

            return true;
        }
        #endregion

        #region UnityGUI.
        /// <summary>
        /// The name and image labels may be null because their IDs can be empty; the elite labels
        /// have no null check.
        /// </summary>
        protected override void RebuildGUI()
        {
            // Base call must be the first call!
            base.RebuildGUI();

            // Set building name.
            if(_UnitName != null)
                _UnitName.text = SoldierData.SoldierName;

            // Set unit image.
            if (_UnitImage != null && _UnitImageSprite != null)
                _UnitImage.sprite = _UnitImageSprite;

            // Update building capacity.
            if (_BuildingCapacityLabel != null)
                _BuildingCapacityLabel.text = SoldierData.SoldierCapacity.ToString();

            // Setup elite status section.
            UpdateEliteStatusRelatedGUI();
        }

        /// <summary>
        /// Updates the elite status related GUI.
        /// </summary>
        protected void UpdateEliteStatusRelatedGUI()
        {
            // The label shows the localized text for ELITE or STANDARD; the purchase button is
            // enabled only while the skill tree says elite can be unlocked.
            _EliteStatusLabel.text = Localisation.Get().GetString(SoldierData.SkillTree.EliteStatusUnlocked ? "SOLDIER_STATUS_ELITE" : "SOLDIER_STATUS_STANDARD");
            _PurchaseEliteStatusButton.interactable = SoldierData.SkillTree.CanUnlockEliteStatus();
        }
        #endregion

        #region BaseUnityUIScreen Impl.
        protected override void OnBeginOpening()
        {
            base.OnBeginOpening();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
        }

        protected override void OnCloseScreenButtonClicked()
        {
            // Try to close screen instead!
            TryCloseScreen();
        }
        #endregion

        #region UNITY MONO.
        /// <summary>
        /// Components are cached before base.Awake, so base code that runs in Awake can already use
        /// them.
        /// </summary>
        protected override void Awake()
        {
            // Recache components with id.
            UpdateComponentsWithID();

            // Base call in the middle!
            base.Awake();

            // Update static vars.
            _SoldierBuildingScreens[SoldierData] = this;
        }

        protected void Start()
        {
            // Start base first!
            base.Start();
			
            // Setup events.
            SoldierData.SkillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;
            // The elite event and the button listener are attached in Start, not Awake, so both
            // are live only after the first frame the screen is enabled.
            _PurchaseEliteStatusButton.onClick.AddListener(OnPurchaseEliteStatusButtonClicked);
        }

        protected void OnDestroy()
        {
            // Unsubscribe before the base teardown while SoldierData can still be reached; it must
            // return the same handler used in Awake for the map entry to be removed.
            SoldierData.SkillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;

            base.OnDestroy();

            // Update static vars.
            _SoldierBuildingScreens.Remove(SoldierData);
        }
        #endregion

        #region EVENT HANDLERS.
        /// <summary>
        /// Raises the elite status unlocked event.
        /// </summary>
        void OnEliteStatusUnlocked()
        {
            UpdateEliteStatusRelatedGUI();
        }

        /// <summary>
        /// Raises the purchase elite status button clicked event.
        /// </summary>
        void OnPurchaseEliteStatusButtonClicked()
        {
            // The label and button refresh through the _OnEliteStatusUnlocked event, not here.
            SoldierData.SkillTree.UnlockEliteStatus();
        }
        #endregion
    }
}
