/*
 * Supplies one cover handler to the shared skill tree screen logic and previews how a given skill
 * would change that cover's health, armor and command point cost. The cover institute's building
 * level event is subscribed when the screen opens and removed when it closes. Each level event
 * refreshes the whole GUI.
 */
using UnityEngine;

namespace Our.UI
    {
        /// <summary>
        /// Script presenting skill tree for particular cover.
        /// </summary>
    [RequireComponent(typeof(CoverPropertyChangeIndicatorUI))]
    public class CoverBuildingScreenSkillTreeUI : BuildingScreenSkillTreeUI
        {
        private const string
            TAG = "CoverBuildingScreenSkillTreeUI: ";
        [DefaultCoverDataHandlerFromScreen(true)]
        [SerializeField]
        private CoverDataHandlerBase
            _CoverDataHandler;
        private CoverPropertyChangeIndicatorUI
            _CoverPropertyChangeIndicatorUI;

        public
        CoverDataHandlerBase
        CoverDataHandler
            {
            get
                {
                return _CoverDataHandler;
                }
            }

        /// <summary>
        /// Only refreshes the indicators; the handler read here is the serialized field, which this
        /// method does not change.
        /// </summary>
        public
        void
        OnCurrentlySelectedCoverDataHandlerChanged
            ()
            {
            UpdateIndicators();
            }

        protected override
        IGameDataWithSkillTree
        GetGameDataWithSkillTree
            ()
            {
            return
                CoverDataHandler;
            }

        protected override
        void
        OnIndicateSkillDataChange
            (
                SkillDataHandlerBase
                    skillDataBase
            )
            {
            // Computes the cover's properties with the skill applied, and the indicator shows the
            // difference from the current values. For example, max health of 100 now and 120 with
            // the skill shows "+20".
            _CoverPropertyChangeIndicatorUI.ShowPropertyChange(CoverDataHandler, CoverDataHandler.CalculateCurrentPlayerCoverPropertiesWithSkill(skillDataBase as CoverSkillDataHandlerBase));
            }

        protected override
        void
        OnScreenOpening
            ()
            {
            base.OnScreenOpening();

            // Paired with the removal in OnScreenClosed, so the listener is attached once per
            // opening.
            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverFactoryBuildingLevelChanged;
            }

        protected override
        void
        OnScreenClosed
            ()
            {
            base.OnScreenClosed();

            GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged -= OnCoverFactoryBuildingLevelChanged;
            }

        #region Unity Interface
        protected
        void
        Awake
            ()
            {
            base.Awake();
            // RequireComponent puts the indicator on this object, so this lookup finds it.
            _CoverPropertyChangeIndicatorUI = GetComponent<CoverPropertyChangeIndicatorUI>();
            }
        #endregion

        #region Event Handlers
        private
        void
        OnCoverFactoryBuildingLevelChanged
            (
                string
                    buildingName,
                int
                    newBuildingLevel,
                int
                    oldBuildingLevel
            )
            {
            UpdateGUI();
            }
        #endregion
        }
    }
