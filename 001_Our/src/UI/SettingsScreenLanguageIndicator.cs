/*
 * Selectable list entry for one CustomLanguage: it shows the language name on a label, and
 * clicking its button marks it selected. Selection is reported two ways: OnSetSelectedUI tells the
 * parent selection owner, and OnLanguageButtonSelected tells listeners such as the languages page.
 * The selected look is driven by a single animator bool.
 */
namespace Our.UI {
using System;
using UnityEngine;
using UnityEngine.UI;

    public class SettingsScreenLanguageIndicator : ScreenComponentBase, ISelectableUI {
        private const string TAG = "SettingsScreenLanguageIndicator: ";

        [RequiredComponentID(typeof(Button), true)]
        [SerializeField] private string _SelectLanguageButtonComponentID = "select_language_button";
        private Button _SelectLanguageButton;

        [RequiredComponentID(typeof(Animator), true)]
        [SerializeField] protected string _IndicatorAnimatorComponentID = "indicator_animator";
        private Animator _IndicatorAnimator;

        [SerializeField, RequiredComponentID(typeof(Text), true)]
        protected string _LanguageLabelComponentID = "language_label";
        private Text _LanguageLabel;

        [SerializeField] private AnimatorConfiguration _AnimatorConfiguration = new AnimatorConfiguration();

        private CustomLanguage _Language;
        /// <summary>
        /// Raised only when the indicator becomes selected, never when it is deselected.
        /// </summary>
        public System.Action<SettingsScreenLanguageIndicator> OnLanguageButtonSelected;

        private void UpdateComponentsWithID()
        {
            _SelectLanguageButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SelectLanguageButtonComponentID);
            _IndicatorAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_IndicatorAnimatorComponentID);
            _LanguageLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_LanguageLabelComponentID);
        }

        public OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }

        /// <summary>
        /// Updates the label at once, so it depends on _LanguageLabel having been found in Awake.
        /// </summary>
        public void SetLanguage(CustomLanguage lang)
        {
            _Language = lang;
            RebuildGUI();
        }

        public CustomLanguage GetLanguage()
        {
            return _Language;
        }

        /// <summary>
        /// Deselecting only changes the animator flag; listeners learn of deselection only through
        /// whoever calls this with false.
        /// </summary>
        public void SetSelected(bool selected)
        {
            _AnimatorConfiguration._IsSelected.SetValue(selected);

            if (selected && OnLanguageButtonSelected != null)
            {
                OnLanguageButtonSelected(this);
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            // Components are resolved before base.Awake so they are set when base.Awake runs.
            base.Awake();

            _SelectLanguageButton.onClick.AddListener(OnSelectLanguageButtonClicked);
            _AnimatorConfiguration.Initialize(_IndicatorAnimator);
        }

        /// <summary>
        /// Empty override, so the base Start logic does not run for this component.
        /// </summary>
        protected override void Start()
        {

        }

        private void RebuildGUI()
        {
            _LanguageLabel.text = _Language.ToString();
        }

        private void OnSelectLanguageButtonClicked()
        {
            // Invoke OnSetSelecteUI so that parent can set the selected ui correctly.
            if (OnSetSelectedUI != null)
            {
                OnSetSelectedUI(this, true);
            }

            // After notifying the parent, this sets the animator flag and raises
            // OnLanguageButtonSelected for the page.
            SetSelected(true);
        }

        [System.Serializable]
        private class AnimatorConfiguration : GUIAnimatorControllerBase
        {
            /// <summary>
            /// Bool parameter named "selected" in the indicator animator.
            /// </summary>
            public GUIAnimatorBoolProperty _IsSelected = new GUIAnimatorBoolProperty("selected");

            protected override void RegisterProperties()
            {
                AddProperty(_IsSelected);
            }
        }
    }
}
