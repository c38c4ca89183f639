/*
 * A singleton screen for the player status bar. In Awake it resolves the hard currency indicator,
 * every soft currency indicator and every add-hard-currency button by id. Start wires the buttons
 * to open the shop and hooks screen opening, so that each soft currency indicator is re-read and
 * snapped to its current value. Other code reaches the screen through Get and looks up indicators,
 * the soft ones by currency type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class PlayerStatusBarScreen : BaseUnityUIScreen
    {
        private const string TAG = "PlayerStatusBarScreen: ";

        [RequiredComponentIDAttribute(typeof(CurrentHardCurrencyIndicatorUI), true)]
        [SerializeField]
        private string _HardCurrencyIndicatorComponentID = "hard_currency_indicator";
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(PlayerStatusBarSoftCurrencyIndicatorBase), true)]
        private string _SoftCurrencyIndicatorComponentID = "soft_currency_indicator";
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
        private string _AddHardCurrencyButtonComponentID = "add_hard_currency_button";

        private CurrentHardCurrencyIndicatorUI _HardCurrencyIndicator;
        private List<PlayerStatusBarSoftCurrencyIndicatorBase> _SoftCurrencyIndicators;
        private List<UnityEngine.UI.Button> _AddHardCurrencyButtons;

        private NewRequiredComponentsWithID _NewComponentsWithID;
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        private void UpdateComponentsWithID()
        {
            _HardCurrencyIndicator = NewComponentsWithID.GetRegisteredComponent<CurrentHardCurrencyIndicatorUI>(_HardCurrencyIndicatorComponentID);
            // Several components can share one id, so the soft indicators and the buttons are both
            // fetched as lists.
            _SoftCurrencyIndicators = NewComponentsWithID.GetRegisteredComponents<PlayerStatusBarSoftCurrencyIndicatorBase>(_SoftCurrencyIndicatorComponentID);
            _AddHardCurrencyButtons = NewComponentsWithID.GetRegisteredComponents<UnityEngine.UI.Button>(_AddHardCurrencyButtonComponentID);
        }

        public CurrentHardCurrencyIndicatorUI GetHardCurrencyIndicator()
        {
            return _HardCurrencyIndicator;
        }

        public PlayerStatusBarSoftCurrencyIndicatorBase GetSoftCurrencyIndicator(SoftCurrencyType softCurrencyType)
        {
            // List.Find returns the first indicator with a matching type, or null if there is
            // none.
            return _SoftCurrencyIndicators.Find(i => i.SoftCurrencyType == softCurrencyType);
        }

        private static PlayerStatusBarScreen _Instance;
        /// <summary>
        /// While the game is playing, this returns the instance registered in Awake, or null before
        /// that. Outside play mode it searches the scene, first with FindObjectOfType, which finds
        /// only active objects, then under UIRoot including inactive children.
        /// </summary>
        public static PlayerStatusBarScreen Get()
        {
            if (!Application.isPlaying && _Instance == null) 
            {
                _Instance = GameObject.FindObjectOfType<PlayerStatusBarScreen>();
                if (_Instance == null)
                {
                    UIRoot root = GameObject.FindObjectOfType<UIRoot>();
                    if (root != null)
                    {
                        _Instance = root.GetComponentInChildren<PlayerStatusBarScreen>(true);
                    }
                }
            }
            return _Instance;
        }

        protected override void Awake()
        {
            // The first instance wins; a later duplicate logs an error and returns before
            // resolving components or running the base Awake.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
            UpdateComponentsWithID();
            base.Awake();
        }

        protected void Start()
        {
            // Every registered add button gets the same listener, which opens the shop screen.
            _AddHardCurrencyButtons.ForEach(b => b.onClick.AddListener(OnAddHardCurrencyButtonClicked));
            // The hook is added in Start, so an opening that happens before Start does not refresh
            // the indicators.
            _OnScreenOpened += UpdateIndicators;
        }

        private void UpdateIndicators()
        {
            foreach (var indicator in _SoftCurrencyIndicators)
            {
                // Refreshing with the animation skipped means values that changed while the screen
                // was hidden appear at once instead of animating on open.
                indicator.ForceUpdateSoftCurrencyUI();
            }
        }

        private void OnAddHardCurrencyButtonClicked()
        {
            ShopScreen.Get().OpenScreen();
        }
    }
}
