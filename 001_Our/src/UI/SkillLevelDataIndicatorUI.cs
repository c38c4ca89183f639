using UnityEngine;

using UnityEngine.UI;

using System;



namespace Our.UI
{
    /// <summary>
    /// Shows one skill-tree level: its number label, the two skill buttons of that level, and a
    /// "locked" animator flag that follows the skills' lock state.
    /// </summary>
    public class SkillLevelDataIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        #region STATIC VARS.
        const string TAG = "SkillLevelDataIndicatorUI: ";

        // REQUIRED COMPONENTS WITH ID.
        const string _LevelIndicatorLabelComponentID = "level_indicator_label";
        const string _LevelIndicatorAnimatorComponentID = "level_indicator_animator";

        // OPTIONAL COMPONENTS WITH ID.
        const string _SkillAButtonComponentID = "skill_a_button";
        const string _SkillBButtonComponentID = "skill_b_button";
        #endregion

        #region MEMBER VARS.
        // EVENTS.
        public BuildingScreenSelectableUpgradeButtonBase.OnClickedDelegate _OnSkillButtonClicked;


        /// <summary>
        /// Set by Initialize; UpdateIndicator reads it, so Initialize must run before
        /// UpdateIndicator.
        /// </summary>
        SkillTree.LevelData _LevelData;

        // ANIMATOR CONFIGURATIONS.
        [SerializeField] LevelIndicatorAnimatorConfiguration _LevelIndicatorAnimatorConfiguration = new LevelIndicatorAnimatorConfiguration();

        #endregion

        #region PROPERTIES.
        // REQUIRED COMPONENTS WITH ID.
        /// <summary>
        /// Gets the text component indicating the skill level.
        /// </summary>
        /// <value>The skill level label.</value>
        private Text LevelIndicatorLabel
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Text>(_LevelIndicatorLabelComponentID); }
        }

        /// <summary>
        /// Gets the Animator component of this indicator.
        /// </summary><value>The skill level indicator animator.</value>
        private Animator LevelIndicatorAnimator
        {
            get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_LevelIndicatorAnimatorComponentID); }
        }

        /// <summary>
        /// Gets the first skill button corresponding to <see cref="_LevelData._SkillA"/>.
        /// </summary>
        /// <value>The skill a button.</value>
        public BuildingScreenSkillButton SkillAButton
        {
            get { return _ComponentsWithID.GetRegisteredComponent<BuildingScreenSkillButton>(_SkillAButtonComponentID); }
        }

        /// <summary>
        /// Gets the second skill button corresponding to <see cref="_LevelData._SkillB"/>, if available.
        /// </summary>
        /// <value>The skill b button.</value>
        public BuildingScreenSkillButton SkillBButton
        {
            get { return _ComponentsWithID.GetRegisteredComponent<BuildingScreenSkillButton>(_SkillBButtonComponentID); }
        }
        #endregion


        #region PUBLIC INTERFACE.
        /// <summary>
        /// Init this level indicator using the specified level data.
        /// </summary>
        /// <param name="levelData">Level data.</param>
        public void Initialize(SkillTree.LevelData levelData, TimerIndicatorUIManager timerIndicatorManager)
        {
            // Make sure all required components with id are registered first.
            if (!Application.isPlaying)
                UpdateComponentsWithIDReference();

            _LevelData = levelData;
            LevelIndicatorLabel.text = levelData.Level.ToString();
            // Both buttons are initialized, so the B button must be registered even though it is
            // listed as optional.
            SkillAButton.Initialize(levelData._SkillA, timerIndicatorManager);
            SkillBButton.Initialize(levelData._SkillB, timerIndicatorManager);

            // Subscribe to events.
            if (Application.isPlaying)
            {
                // Subscribing only in play mode keeps edit-mode initialization from adding
                // handlers; calling Initialize twice while playing adds the relay twice and raises
                // the event twice per click.
                SkillAButton._OnClicked += OnSkillButtonClicked;
                SkillBButton._OnClicked += OnSkillButtonClicked;
            }
        }

        /// <summary>
        /// Update this level indicator.
        /// </summary>
        public void UpdateIndicator()
        {
            SkillAButton.UpdateState();
            SkillBButton.UpdateState();

            // A level counts as locked if any of its skills is locked; skill B may be null, skill
            // A may not.
            bool isLevelLocked = _LevelData._SkillA.IsLocked() || (_LevelData._SkillB != null && _LevelData._SkillB.IsLocked());   // Is level locked when any of the skills ara locked.
            // The animator sees the lock state only through this call, so it shows the state from
            // the last UpdateIndicator, not the live state.
            _LevelIndicatorAnimatorConfiguration._IsLocked.SetValue(isLevelLocked);
        }
        #endregion

        #region ADDITIONAL REQUIRED COMPONENTS WITH ID.
        /// <summary>
        /// Called by the base class to declare which child components are looked up by ID through
        /// the getters above.
        /// </summary>
        protected override void OnRegisterComponentsWithID()
        {
            // REQUIRED COMPONENTS WITH ID.
            _ComponentsWithID.RegisterComponent<Text>(_LevelIndicatorLabelComponentID);
            _ComponentsWithID.RegisterComponent<Animator>(_LevelIndicatorAnimatorComponentID);

            // OPTIONAL COMPONENTS WITH ID.
            _ComponentsWithID.RegisterComponent<BuildingScreenSkillButton>(_SkillAButtonComponentID);
            _ComponentsWithID.RegisterComponent<BuildingScreenSkillButton>(_SkillBButtonComponentID);
        }
        #endregion

        #region UNITY MONO.
        /// <summary>
        /// The base Awake runs first so the registered components exist before the animator is
        /// looked up.
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            // Init animator configurations.
            _LevelIndicatorAnimatorConfiguration.Initialize(LevelIndicatorAnimator);
        }
        #endregion

        #region EVENT HANDLERS.
        /// <summary>
        /// Raises the skill button clicked event.
        /// </summary>
        /// <param name="skillButton">Skill button.</param>
        void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
        {
            // Relay the event.
            if (_OnSkillButtonClicked != null)
                _OnSkillButtonClicked(skillButton);
        }
        #endregion

        #region CUSTOM TYPES.
        #region AnimatorConfiguration.
        /// <summary>
        /// General configuration for level indicator animator.
        /// </summary>
        [Serializable]
        class LevelIndicatorAnimatorConfiguration : GUIAnimatorControllerBase
        {
            /// <summary>
            /// The string must match a bool parameter named "locked" in the indicator's Animator
            /// controller.
            /// </summary>
            public GUIAnimatorBoolProperty _IsLocked = new GUIAnimatorBoolProperty("locked");       // Indicator bool flag indicating whether this skill is locked, true or false.


            protected override void RegisterProperties()
            {
                AddProperty(_IsLocked);
            }
        }
        #endregion
        #endregion
    }
}
