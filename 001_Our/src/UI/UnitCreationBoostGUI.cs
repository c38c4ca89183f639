/*
 * Drives a panel for a timed unit-creation boost, whose state comes from a BoostDataHandler that
 * each subclass supplies. Awake looks up the UI components by ID and hooks up the button, which
 * asks the handler to activate the boost. While the screen is visible, the handler's activation
 * and deactivation events call RebuildGUI. RebuildGUI sets the button state, the texts, the active
 * and inactive object groups and the animator triggers, then runs Update so the remaining-time
 * image and texts refresh at once. Update also runs every frame to keep the countdown current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public abstract class UnitCreationBoostGUI : ScreenComponentBase
    {
        private const string TAG = "UnitCreationBoostGUI: ";

        /// <summary>
        /// Read on every rebuild and every frame, so a subclass must return an initialized handler
        /// before the screen is shown or updated.
        /// </summary>
        protected abstract UnitCreationBoostDataHandler BoostDataHandler
        {
            get;
        }

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Animator), true)]
        protected string _BoostAnimatorComponentID = string.Empty;

        /// <summary>
        /// The FormerlySerializedAs attributes on these fields map data stored under the listed
        /// names onto the fields, so values already set in scenes and prefabs keep loading.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostButtonComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
        protected string _BoostButtonComponentID = "boost_button";

        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostButtonTextComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _BoostButtonTextComponentID = "boost_button_text";

        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostRemainingTimeIndicatorImageComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Image), true)]
        protected string _BoostRemainingTimeIndicatorImageComponentID = "boost_remaining_time_indicator_image";

        [UnityEngine.Serialization.FormerlySerializedAs("_RemainingHealingBoostText1ComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _RemainingBoostText1ComponentID = "remaining_boost_text_1";

        [UnityEngine.Serialization.FormerlySerializedAs("_RemainingHealingBoostText2ComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _RemainingBoostText2ComponentID = "remaining_boost_text_2";

        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostDescriptionTextComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text), true)]
        protected string _BoostDescriptionTextComponentID = "boost_description_text";

        [UnityEngine.Serialization.FormerlySerializedAs("_EnableOnHealingBoostActiveComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        protected string _EnableOnBoostActiveComponentID = "enable_on_boost_active";

        [UnityEngine.Serialization.FormerlySerializedAs("_EnableOnHealingBoostInactiveComponentID")]
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        protected string _EnableOnBoostInactiveComponentID = "enable_on_boost_inactive";
        
        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();
            // Both events go to the same handler, because activation and deactivation need the
            // same full rebuild.
            BoostDataHandler._OnBoostActivated += OnBoostActivated;
            BoostDataHandler._OnBoostDeactivated += OnBoostActivated;

            // Rebuilding on show picks up any change made while the screen was hidden, when no
            // handlers were subscribed.
            RebuildGUI();
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();
            // Removing the handlers keeps a hidden screen from rebuilding. The handlers removed
            // here must match the ones added in OnScreenBecameVisible, or the subscriptions
            // accumulate across show and hide cycles.
            BoostDataHandler._OnBoostActivated -= OnBoostActivated;
            BoostDataHandler._OnBoostDeactivated -= OnBoostActivated;
        }

        protected void Awake()
        {
            // Components are resolved before base.Awake and before the listener is added, because
            // _BoostButton is null until UpdateComponentsWithID assigns it.
            UpdateComponentsWithID();

            base.Awake();

            // Listens
            _BoostButton.onClick.AddListener(OnBoostButtonClicked);
        }

        // Update is called once per frame
        protected void Update()
        {
            // Stays 0 when no boost is active, so the image empties and both texts format zero
            // seconds.
            float remainingBoostTime = 0;
            if (BoostDataHandler.IsBoostActive())
            {
                remainingBoostTime = BoostDataHandler.BoostTimer.GetRemainingTimeSecons();
            }

            // Gives the fraction of the boost left: 900 seconds remaining of an 1800-second boost
            // gives a fill of 0.5.
            _BoostRemainingTimeIndicatorImage.fillAmount = remainingBoostTime / BoostDataHandler.GetBoostTotalDurationSecs();

            _RemainingBoostText1.text = _RemainingBoostFormat1.Format(remainingBoostTime);
            _RemainingBoostText2.text = _RemainingBoostFormat2.Format(remainingBoostTime);
        }

        virtual protected void RebuildGUI()
        {
            bool boostActive = BoostDataHandler.IsBoostActive();

            // The button can be pressed only while the boost timer is not running, as
            // CanActivateBoost reports.
            _BoostButton.interactable = BoostDataHandler.CanActivateBoost();
            RebuildGUI_BoostButtonText();

            // The description is formatted with the percentage bonus, so a time multiplier of 0.7
            // shows 30.
            _BoostDescriptionText.text = _BoostDescriptionString.Format(BoostDataHandler.CalcBoostPercentageBonus());

            // The two lists are always set to opposite states, so the active group and the
            // inactive group follow the current boost state.
            _EnableOnBoostActive.ForEach((t) => t.gameObject.SetActive(boostActive));
            _EnableOnBoostInactive.ForEach((t) => t.gameObject.SetActive(!boostActive));

            // Animators are optional. The list stays null when no animator ID is configured, and
            // then no trigger fires.
            if(!_BoostAnimators.IsEmptyOrNull())
            {
                string trigger = boostActive ? _BoostAnimatorTriggerOnActive : _BoostAnimatorTriggerOnInactive;
                _BoostAnimators.ForEach((a) => a.SetTrigger(trigger));
            }
            
            // Calling Update here refreshes the timer image and texts right away, instead of
            // waiting for the next frame.
            Update();
        }

        private void RebuildGUI_BoostButtonText()
        {
            // The button label always shows the full configured boost duration, not the time
            // remaining.
            string label = _RemainingBoostFormatForButton.Format(BoostDataHandler.GetBoostTotalDurationSecs());
            string output;
                
            // If the localized string is empty, the formatted duration alone becomes the label;
            // otherwise the duration is inserted into that string.
            if(_BoostButtonString.IsEmpty)
            {
                output = label;
            }
            else
            {
                output = _BoostButtonString.Format(label);
            }

            _BoostButtonText.text = output;
        }

        /// <summary>
        /// Also handles deactivation, because both handler events are subscribed to this method.
        /// </summary>
        private void OnBoostActivated()
        {
            RebuildGUI();
        }

        private void OnBoostDeactivated()
        {
            RebuildGUI();
        }

        private void OnBoostButtonClicked()
        {
            // Only starts the handler's confirmation and ad flow. The GUI rebuilds later, when the
            // handler fires its activation event.
            BoostDataHandler.ActivateBoost();
        }

        private void UpdateComponentsWithID()
        {
            // Only the animator lookup is skipped for an empty ID; every other component is looked
            // up unconditionally.
            if (!_BoostAnimatorComponentID.IsEmptyOrNull())
            {
                _BoostAnimators = NewComponentsWithID.GetRegisteredComponents<Animator>(_BoostAnimatorComponentID);
            }
            _BoostButton = NewComponentsWithID.GetRegisteredComponent<Button>(_BoostButtonComponentID);
            _BoostButtonText = NewComponentsWithID.GetRegisteredComponent<Text>(_BoostButtonTextComponentID);
            _BoostRemainingTimeIndicatorImage = NewComponentsWithID.GetRegisteredComponent<Image>(_BoostRemainingTimeIndicatorImageComponentID);
            _RemainingBoostText1 = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingBoostText1ComponentID);
            _RemainingBoostText2 = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingBoostText2ComponentID);
            _BoostDescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_BoostDescriptionTextComponentID);
            // These two lookups return lists, so several objects can share each ID and are all
            // toggled.
            _EnableOnBoostActive = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnBoostActiveComponentID);
            _EnableOnBoostInactive = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnBoostInactiveComponentID);
        }

        #region Data
        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostButtonString")]
        [SerializeField]
        private LocalisedString _BoostButtonString = new LocalisedString();

        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostDescriptionString")]
        [SerializeField]
        private LocalisedString _BoostDescriptionString = new LocalisedString();

        [UnityEngine.Serialization.FormerlySerializedAs("_RemainingHealingBoostFormatForButton")]
        [SerializeField]
        private TimeFormatter _RemainingBoostFormatForButton = new TimeFormatter();

        [UnityEngine.Serialization.FormerlySerializedAs("_RemainingHealingBoostFormat1")]
        [SerializeField]
        private TimeFormatter _RemainingBoostFormat1 = new TimeFormatter();

        [UnityEngine.Serialization.FormerlySerializedAs("_RemainingHealingBoostFormat2")]
        [SerializeField]
        private TimeFormatter _RemainingBoostFormat2 = new TimeFormatter();

        private List<Animator> _BoostAnimators = null;

        private Button _BoostButton = null;
        private Text _BoostButtonText = null;
        private Image _BoostRemainingTimeIndicatorImage = null;
        private Text _RemainingBoostText1 = null;
        private Text _RemainingBoostText2 = null;
        private Text _BoostDescriptionText = null;

        private List<Transform> _EnableOnBoostActive = new List<Transform>();
        private List<Transform> _EnableOnBoostInactive = new List<Transform>();

        /// <summary>
        /// These trigger names are not serialized, so they are fixed in code and must match the
        /// trigger parameters of the animators.
        /// </summary>
        private string _BoostAnimatorTriggerOnActive = "BoostActivated";
        private string _BoostAnimatorTriggerOnInactive = "BoostDeactivated";
        #endregion
    }
}
