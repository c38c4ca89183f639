/*
 * Shows the full statistics of one cover: health, armor and command point cost, each as a number
 * and as a bar against its maximum value, plus stock count, free capacity and elite or standard
 * status. SetCoverDataHandler is the one place that moves the skill tree listeners from the old
 * cover to the new one and remembers the old one. This lets the visibility callbacks switch to the
 * default handler while the screen is hidden and restore the earlier handler when it is shown.
 * While visible, the screen also listens to the cover institute's building level and created count
 * events. Each change ends in RebuildGUI, which fills labels only for a created cover.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
    {
        /// <summary>
        /// Script displaying current cover statistics.
        /// <para>Its a bit different from CoverStateBox, which concentrates only on needed parts. CoverCurrentStatus shows all statistics.</para>
        /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(BaseUnityUIScreen))]
    public class CoverCurrentStatusUI : ScreenComponentBase
        {
        private const string
            TAG = "CoverCurrentStatusUI: ";

        /// <summary>
        /// Each ID names a component registered with NewComponentsWithID. The free capacity and
        /// institute button IDs may be left empty, and those parts then stay null.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        private string
            _AnimatorComponentID = "cover_status_animator";
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _CoverHealthValueLabelComponentID = "cover_health_value_label";
        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        private string _CoverHealthValueProgressImageComponentID = "cover_health_value_progress_image";
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _CoverDamageReductionValueLabelComponentID = "cover_damage_reduction_value_label";
        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string _CoverDamageReductionValueProgressImageComponentID = "cover_damage_reduction_value_progress_image";
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _CoverCommandPointsValueTextComponentID = "cover_command_points_value_text";
        [RequiredComponentID(typeof(Image), true)]
        [SerializeField]
        private string
            _CoverCommandPointsValueProgessImageComponentID = "cover_command_points_value_progress_image";
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _CoversInStockCountValueLabelComponentID = "covers_in_stock_count_value_label";
        [RequiredComponentID(typeof(Text), true)]
        [SerializeField]
        private string _StatusLabelComponentID = "status_label";
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        private string _FreeCapacityTextComponentID = "free_capacity_text";
        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        private string
            _PurchaseEliteStatusButtonComponentID = "purchase_elite_status_button";
        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        private string
            _OpenCoverInstituteScreenButtonComponentID = "open_cover_institute_screen_button";
        [AssetReferenceWithCreateButton]
        [SerializeField]
        private BuildingScreenData
            _BuildingScreenData;
        /// <summary>
        /// Serialized animator wrapper; Awake binds it to the resolved Animator, and RebuildGUI
        /// pushes the free capacity into it.
        /// </summary>
        [SerializeField]
        private AnimatorController
            _AnimatorController
                = new AnimatorController();

        private Animator
            _Animator;
        private Text
            _CoverHealthValueLabel;
        private Image
            _CoverHealthValueProgressImage;
        private Text
            _CoverDamageReductionValueLabel;
        private Image
            _CoverDamageReductionValueProgressImage;
        private Text
            _CoverCommandPointsValueText;
        private Image
            _CoverCommandPointsValueProgessImage;
        private Text
            _CoversInStockCountValueLabel;
        private Text
            _StatusLabel;
        private Text
            _FreeCapacityText;
        private Button

            _PurchaseEliteStatusButton;
        private Button

            _OpenCoverInstituteScreenButton;
        /// <summary>
        /// The cover currently shown and subscribed to, or null.
        /// </summary>
        private CoverDataHandlerBase
            _CurrentCoverDataHandler;
        /// <summary>
        /// The last non-null cover replaced by SetCoverDataHandler; OnScreenBecameVisible restores
        /// it when no cover is current.
        /// </summary>
        private CoverDataHandlerBase
            _PreviousCoverDataHandler;
        /// <summary>
        /// Cover of a BuildingScreenCoverBase on this object, set in Awake; it becomes the handler
        /// while the screen is hidden or disabled.
        /// </summary>
        private CoverDataHandlerBase
            _DefaultCoverDataHandler;
        private BaseUnityUIScreen
            _Screen;

        private
        void
        UpdateComponentsWithID
            ()
            {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _CoverHealthValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverHealthValueLabelComponentID);
            _CoverHealthValueProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverHealthValueProgressImageComponentID);
            _CoverDamageReductionValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverDamageReductionValueLabelComponentID);
            _CoverDamageReductionValueProgressImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverDamageReductionValueProgressImageComponentID);
            _CoverCommandPointsValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverCommandPointsValueTextComponentID);
            _CoverCommandPointsValueProgessImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverCommandPointsValueProgessImageComponentID);
            _CoversInStockCountValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoversInStockCountValueLabelComponentID);
            // An empty optional ID skips the lookup and leaves the field null; the later uses of
            // both optional fields check for null.
            if
                (!_FreeCapacityTextComponentID.IsEmptyOrNull())
                {
                _FreeCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_FreeCapacityTextComponentID);
                }
            _StatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StatusLabelComponentID);
            _PurchaseEliteStatusButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseEliteStatusButtonComponentID);
            if
                (!_OpenCoverInstituteScreenButtonComponentID.IsEmptyOrNull())
                {
                _OpenCoverInstituteScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenCoverInstituteScreenButtonComponentID);
                }
            }

        public
        CoverInstituteBuildingDataHandler
        CoverBuildingData
            {
            get
                {
                // Fetched from GameData on each read instead of being cached.
                return GameData.Get().CoverBuildingDataHandler;
                }
            }

        public
        void
        SetCoverDataHandler
            (
                CoverDataHandlerBase
                    coverDataHandler
            )
            {
            // Passing the current handler again does nothing, so repeated calls do not subscribe
            // twice. Otherwise the listeners leave the old skill tree before joining the new one.
            if (_CurrentCoverDataHandler != coverDataHandler)
                {
                //unregister from cover data
                if
                    (_CurrentCoverDataHandler != null)
                    {
                    var
                        skillTree
                            = _CurrentCoverDataHandler.SkillTree;
                    skillTree._OnSkillActivated -= OnCoverSkillActivated;
                    skillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;

                    // Only a non-null handler is remembered, so passing null twice keeps the
                    // earlier cover available for restoring.
                    _PreviousCoverDataHandler = _CurrentCoverDataHandler;
                    }

                _CurrentCoverDataHandler = coverDataHandler;

                //register to cover data
                if
                    (_CurrentCoverDataHandler != null)
                    {
                    //register for skill changes
                    var
                        skillTree
                            = _CurrentCoverDataHandler.SkillTree;
                    skillTree._OnSkillActivated += OnCoverSkillActivated;
                    skillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;
                    // The rebuild runs only for a non-null handler, so switching to null leaves
                    // the labels showing the last cover.
                    RebuildGUI();
                    }
                }
            }

        #region Unity Interface
        protected
        void
        Awake
            ()
            {
            UpdateComponentsWithID();
            base.Awake();
            _Screen = GetComponent<BaseUnityUIScreen>();

            // Runs after UpdateComponentsWithID, so _Animator is already resolved when the
            // controller binds to it.
            _AnimatorController.Initialize(_Animator);

            // With no BuildingScreenCoverBase attached, the default stays null, and hiding the
            // screen then clears the handler completely.
            BuildingScreenCoverBase
                attachedBuildingScreen
                    = GetComponent<BuildingScreenCoverBase>();
            
            if
                (attachedBuildingScreen != null)
                {
                _DefaultCoverDataHandler = attachedBuildingScreen.CoverDataHandler;
                }
            }

        protected
        void
        Start
            ()
            {
            base.Start();
            // Listeners are added in Start, after Awake has resolved both buttons; the institute
            // button is optional.
            _PurchaseEliteStatusButton.onClick.AddListener(OnPurchaseEliteStatusButtonClicked);

            if
                (_OpenCoverInstituteScreenButton != null)
                {
                _OpenCoverInstituteScreenButton.onClick.AddListener(OpenCoverInstituteButtonClicked);
                }
            }

        protected
        void
        OnDisable
            ()
            {
            // Disabling switches to the default cover, which moves the skill tree listeners to it.
            // With no default, the listeners are dropped and the current cover is remembered as
            // previous.
            SetCoverDataHandler(_DefaultCoverDataHandler);
            }

        protected
        void
        OnDestroy
            ()
            {
            base.OnDestroy();

            // Passing null removes the skill tree listeners from the current cover before the
            // object goes away.
            SetCoverDataHandler(null);
            }
        #endregion

        #region Unity UI
        /// <summary>
        /// The building listeners added here must stay paired with the removals in
        /// OnScreenBecameInvisible. As a worked cycle, with cover A shown and no default, hiding
        /// calls SetCoverDataHandler(null), which unsubscribes A and stores it as previous. Showing
        /// again finds no current cover and sets A back, which resubscribes and rebuilds. With a
        /// default, the default stays current and is only rebuilt.
        /// </summary>
        protected override
        void
        OnScreenBecameVisible
            ()
            {
            base.OnScreenBecameVisible();

            //track skills down levels so we know when to update GUI
            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
            //track down created covers count so we know when to update GUI, or when to show surplus properties (in the case of elite units)
            GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;

            //we may get removed from screen because the entire building screen may have been deactivated
            if
                (_CurrentCoverDataHandler == null)
                {
                SetCoverDataHandler(_PreviousCoverDataHandler);
                }
            else
                {
                RebuildGUI();
                }
            }

        protected override
        void
        OnScreenBecameInvisible
            ()
            {
            base.OnScreenBecameInvisible();

            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
            GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;

            //we may get removed from screen because the entire building screen may have been deactivated. Upon screen restoration, we provide _PreviousCoverDataHandler to SetCoverDataHandler
            SetCoverDataHandler(_DefaultCoverDataHandler);
            }
        #endregion

        protected
        void
        RebuildGUI
            ()
            {
            // With no handler set, or a cover that is not yet created, every label stays as it
            // was.
            if
                (_CurrentCoverDataHandler != null && _CurrentCoverDataHandler.IsCoverCreated)
                {
                var
                    skillTree
                        = _CurrentCoverDataHandler.SkillTree;

                var
                    unitProperties
                        = _CurrentCoverDataHandler.CurrentPlayerCoverProperties;
                // The maximum properties are the denominators, so each bar reads current value
                // over maximum value.
                var
                    skilledUnitProperties
                        = _CurrentCoverDataHandler.CalculateMaxCoverProperties();

                //set values
                UpdatePropertyGUI(unitProperties._MaxHealth, skilledUnitProperties._MaxHealth, _CoverHealthValueLabel, _CoverHealthValueProgressImage);
                // For example, armor 30 against a maximum of 60 writes "30" and sets the fill to
                // 0.5.
                UpdatePropertyGUI(unitProperties._Armor, skilledUnitProperties._Armor, _CoverDamageReductionValueLabel, _CoverDamageReductionValueProgressImage);
                UpdatePropertyGUI(unitProperties._CommandPointsCost, skilledUnitProperties._CommandPointsCost, _CoverCommandPointsValueText, _CoverCommandPointsValueProgessImage);
                _CoversInStockCountValueLabel.text = _CurrentCoverDataHandler.GetCreatedCoversCount().ToString();
                // The status text and the purchase button both follow EliteStatusUnlocked; once
                // elite status is unlocked, the button stays non-interactable for that cover.
                _StatusLabel.text = skillTree.EliteStatusUnlocked ? _BuildingScreenData._CoverStatusStrings._Elite : _BuildingScreenData._CoverStatusStrings._Standard;
                
                //update elite unlock button
                _PurchaseEliteStatusButton.interactable = !skillTree.EliteStatusUnlocked;

                // Capacity minus created covers, with no clamping: a capacity of 10 with 7 created
                // gives 3, and with 12 created gives -2. The value goes to the label when one is
                // present, and to the animator's free_capacity_count parameter either way.
                var
                    freeCapacity
                        = _CurrentCoverDataHandler.GetCurrentPlayerCreatedCoversCapacity()
                        - _CurrentCoverDataHandler.GetCreatedCoversCount();
                if
                    (_FreeCapacityText != null)
                    {
                    _FreeCapacityText.text = freeCapacity.ToString();
                    }
                _AnimatorController._FreeCapacityCount.SetValue(freeCapacity);
                }
            }

        ///<summary>
        ///updates both property label and property progress fill amount with given values
        ///</summary>
        private
        void
        UpdatePropertyGUI
            (
                int
                    currentValue,
                int
                    maxValue,
                Text
                    label,
                Image
                    progressIndicator
            )
            {
            //value label
            label.text = currentValue.ToString();
            //property progress bar
            progressIndicator.fillAmount = (float)currentValue / (float)maxValue;
            }

        #region Event Listeners
        private
        void
        OnCoverBuildingLevelChanged
            (
                string
                    buildingName,
                int
                    newBuildingLevel,
                int
                    oldBuildingLevel
            )
            {
            // Rebuilds on any level change, whatever building name or levels are reported.
            RebuildGUI();
            }

        private
        void
        OnCreatedCoversCountChanged
            (
                CoverDataHandlerBase
                    coverDataHandler,
                int
                    newCoverCount,
                int
                    oldCoverCount
            )
            {
            // Count changes for other covers are ignored; only the count of the shown cover
            // triggers a rebuild.
            if
                (coverDataHandler == _CurrentCoverDataHandler)
                {
                RebuildGUI();
                }
            }

        private
        void
        OnPurchaseEliteStatusButtonClicked
            ()
            {
            // Requires a current handler, because SkillTree is read from it without a null check.
            var
                skillTree
                    = _CurrentCoverDataHandler.SkillTree;
            skillTree.UnlockEliteStatus();//this will call event listener and update GUI
            }

        private
        void
        OpenCoverInstituteButtonClicked
            ()
            {
            //Make sure that cover institute is built
            if
                (GameData.Get().CoverBuildingDataHandler.IsBuildingBuilt)
                {
                // This screen closes before the cover institute screen opens. When the building is
                // not built, only a warning message box appears and this screen stays open.
                _Screen.CloseScreen();
                BuildingScreenCover.Get().OpenScreen();
                }
            else
                {
                MessageBoxScreen.ShowMessage("Cover Institute is not build!", MessageBoxScreen.MessageIconType.Warning);
                }
            }

        /// <summary>
        /// Only the shown cover's skill tree is subscribed, so any skill it activates triggers a
        /// rebuild.
        /// </summary>
        private
        void
        OnCoverSkillActivated
            (
                SkillDataHandlerBase
                    activatedSkill
            )
            {
            //update GUI
            RebuildGUI();
            }

        private
        void
        OnEliteStatusUnlocked
            ()
            {
            RebuildGUI();
            }
        #endregion

        #region Classes
        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
            {
            /// <summary>
            /// Wraps the animator integer parameter free_capacity_count; RegisterProperties adds it
            /// to the base controller's properties.
            /// </summary>
            public GUIAnimatorIntProperty _FreeCapacityCount = new GUIAnimatorIntProperty("free_capacity_count");

            protected override
            void
            RegisterProperties
                ()
                {
                AddProperty(_FreeCapacityCount);
                }
            }
        #endregion
        }
    }
