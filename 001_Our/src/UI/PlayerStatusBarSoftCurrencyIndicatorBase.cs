/*
 * Shows one soft currency, chosen by the serialized type, as the value and maximum of the
 * inherited indicator. It listens to changes in both current and maximum soft currency. On either
 * change it re-reads both numbers from the player data handler for its type. The status bar screen
 * calls ForceUpdateSoftCurrencyUI when it opens, to set the values with the animation skipped.
 */
using UnityEngine;

namespace Our.UI
{
    public class PlayerStatusBarSoftCurrencyIndicatorBase : PlayerStatusBarCurrencyIndicatorBase
    {
        private const string TAG = "PlayerStatusBarSoftCurrencyIndicatorBase: ";

        [SerializeField]
        private SoftCurrencyType _SoftCurrencyType;
        public SoftCurrencyType SoftCurrencyType
        {
            get { return _SoftCurrencyType; }
        }
        
        /// <summary>
        /// This runs after the base Awake has resolved CurrencyValueIndicator.
        /// </summary>
        protected void Start()
        {
            GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += OnSoftCurrencyChanged;
            GameData.Get().PlayerDataHandler._OnMaxSoftCurrencyChanged += OnMaxSoftCurrencyChanged;
            UpdateSoftCurrencyUI();
            if (CurrencyValueIndicator != null)
            {
                CurrencyValueIndicator.FastForwardAnimation();
            }
        }

        protected void OnDestroy()
        {
            GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= OnSoftCurrencyChanged;
            GameData.Get().PlayerDataHandler._OnMaxSoftCurrencyChanged -= OnMaxSoftCurrencyChanged;
        }

        /// <summary>
        /// The event values are ignored and the data is re-read, so every soft indicator refreshes
        /// on any soft currency change, including changes to other types.
        /// </summary>
        private void OnSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
        {
            UpdateSoftCurrencyUI();
        }

        private void OnMaxSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
        {
            UpdateSoftCurrencyUI();
        }

        private void UpdateSoftCurrencyUI()
        {
            if (CurrencyValueIndicator != null)
            {
                PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
                // Both collections are indexed by this indicator's own type; entries for other
                // types are never read.
                CurrencyValueIndicator.Value = playerDataHandler.CurrentSoftCurrency[SoftCurrencyType];
                CurrencyValueIndicator.MaxValue = playerDataHandler.MaxSoftCurrency[SoftCurrencyType];
            }
        }

        /// <summary>
        /// Public entry point used on screen open; it does nothing when no indicator is registered.
        /// </summary>
        public void ForceUpdateSoftCurrencyUI()
        {
            if (CurrencyValueIndicator != null)
            {
                UpdateSoftCurrencyUI();
                CurrencyValueIndicator.FastForwardAnimation();
            }
        }
    }
}
