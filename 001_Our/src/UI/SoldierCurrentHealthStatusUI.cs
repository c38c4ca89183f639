using UnityEngine;

using UnityEngine.UI;

using System;



namespace Our.UI
{
    /// <summary>
    /// Shows the healthy and injured counts for one soldier type and opens the hospital screen from
    /// its button.
    /// </summary>
    public class SoldierCurrentHealthStatusUI : AdditionalRequiredComponentsWithIDSource
    {
        #region STATIC VARS.
        const string TAG = "SoldierCurrentHealthStatusUI: ";

        // REQUIRED COMPONENTS WITH ID.
        const string _HealthySoldiersCountComponentID = "healthy_soldiers_count_label";
        const string _InjuredSoldiersCountComponentID = "injured_soldiers_count_label";
        const string _HealthIndicatorAnimatorComponentID = "health_indicator_animator";

        // OPTIONAL COMPONENTS WITH ID.
        const string _HospitalButtonComponentID = "hospital_button";
        #endregion

        #region MEMBER VARS.
        // GENERAL.
        [DefaultSoldierDataHandlerFromScreen(true)] [SerializeField] SoldierDataHandlerBase _SoldierData;

        // CACHES.
        BaseUnityUIScreen _Screen;
        SoldierBuildingScreenBase _SoldierScreen;

        // ANIMATOR CONFIGURATIONS.
        [SerializeField] HealthIndicatorAnimatorConfig _HealthIndicatorAnimatorConfig = new HealthIndicatorAnimatorConfig();        
        #endregion

        #region PROPERTIES.
        // REQUIRED COMPONENTS WITH ID.
        Text HealthySoldierCountLabel
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Text>(_HealthySoldiersCountComponentID); }
        }
        Text InjuredSoldierCountLabel
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Text>(_InjuredSoldiersCountComponentID); }
        }
        Animator HealthIndicatorAnimator
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_HealthIndicatorAnimatorComponentID); }
        }

        // OPTIONAL COMPONENTS WITH ID.
        Button HospitalButton
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Button>(_HospitalButtonComponentID); }
        }
        #endregion


        #region ADDITIONAL REQUIRED COMPONENTS WITH ID.
        protected override void OnRegisterComponentsWithID()
        {
            // REQUIRED COMPONENTS WITH ID.
            _ComponentsWithID.RegisterComponent<Text>(_HealthySoldiersCountComponentID);
            _ComponentsWithID.RegisterComponent<Text>(_InjuredSoldiersCountComponentID);
            _ComponentsWithID.RegisterComponent<Animator>(_HealthIndicatorAnimatorComponentID);

            // OPTIONAL COMPONENTS WITH ID.
            _ComponentsWithID.RegisterComponent<Button>(_HospitalButtonComponentID);
        }
        #endregion

        #region MONO BEHAVIOUR METHODS.
        protected void Awake()
        {
            // Base call in the middle!
            base.Awake();

            // Cache respective screen.
            _Screen = GetComponent<BaseUnityUIScreen>();
            // Null when the host screen is not a soldier building screen; the hospital button then
            // uses a plain CloseScreen.
            _SoldierScreen = _Screen as SoldierBuildingScreenBase;

            // Init optimizations.
            _HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntNameHash = Animator.StringToHash(_HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntName);
        }

        /// <summary>
        /// The hospital button is used with no null check, so it must be registered even though it
        /// is listed as optional.
        /// </summary>
        protected void Start()
        {
            // Add event subscriptions.
            HospitalButton.onClick.AddListener(OnHospitalButtonClicked);
        }

        /// <summary>
        /// Subscriptions follow enable and disable, and the GUI is rebuilt on every enable, so the
        /// counts are fresh each time the panel is shown.
        /// </summary>
        protected void OnEnable()
        {
            _SoldierData._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
            _SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;

            // Subscribe to events.
            GameData.Get().HospitalDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
            GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

            RebuildGUI();
        }

        protected void OnDisable()
        {
            _SoldierData._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
            _SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;

            // Unsubscribe from events.
            GameData.Get().HospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
            GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
        }
        #endregion        

        #region UnityGUI.
        /// <summary>
        /// Rebuilds the GUI.
        /// </summary>
        void RebuildGUI()
        {
            HealthySoldierCountLabel.text = _SoldierData.HealthySoldiers.ToString();
            InjuredSoldierCountLabel.text = _SoldierData.InjuredSoldiers.ToString();

            // Update indicator state.
            HealthIndicatorAnimator.SetInteger(_HealthIndicatorAnimatorConfig._InjuredSoldiersCountIntNameHash, _SoldierData.InjuredSoldiers);
        }

        /// <summary>
        /// Raises the hospital button clicked event.
        /// </summary>
        void OnHospitalButtonClicked()
        {
            // If hospital is built.
            if (GameData.Get().HospitalDataHandler.IsBuildingBuilt)
            {
                // Stays true for a non-soldier screen and for a component with no screen, so the
                // hospital opens in both cases.
                bool isClosed = true;

                // Is in soldier screen.
                if (_SoldierScreen != null)
                    isClosed = _SoldierScreen.TryCloseScreen();
                // Is in some other screen.
                else if (_Screen != null)
                    _Screen.CloseScreen();

                // Closed succesfully!
                if (isClosed)
                {
                    // Open hospital.
                    BuildingScreenHospital.Get().OpenScreen();
                }
            }
            // Hospital not Built.
            else
            {
                MessageBoxScreen.ShowMessage("Hospital is not build!", MessageBoxScreen.MessageIconType.Warning);
            }
        }
        #endregion

        #region EVENT HANDLERS.
        // When the injured soldiers count has been changed.
        void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
        {
            // Update GUI
            RebuildGUI();
        }

        // When the building level has been changed.
        void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            // Update GUI
            RebuildGUI();
        }

        // When a soldier has started healing on a hospital bed.
        void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
        {
            // Ignore other soldier types.
            if (soldierGameDataTypeID != _SoldierData.GameDataTypeID)
                return;

            // Update states.
            RebuildGUI();
        }

        // When a soldier has finished his healing from a hospital bed.
        void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
        {
            // Ignore other soldier types.
            if (soldierGameDataTypeID != _SoldierData.GameDataTypeID)
                return;

            // Update states.
            RebuildGUI();
        }
        #endregion

        #region CUSTOM TYPES.
        /// <summary>
        /// General configuration for health status indicator.
        /// </summary>
        [Serializable]
        class HealthIndicatorAnimatorConfig
        {
            // NOT SERIALIZED FIELDS.
            [NonSerialized] public int _InjuredSoldiersCountIntNameHash;

            /// <summary>
            /// Must match an int parameter in the health indicator's Animator controller; its hash
            /// is computed once in Awake, so changing this field at runtime has no effect.
            /// </summary>
            [Tooltip("Integer value indicating number of injured soldiers.")] [SerializeField] public string _InjuredSoldiersCountIntName = "injured_soldiers_count";            
        }
        #endregion
    }
}
