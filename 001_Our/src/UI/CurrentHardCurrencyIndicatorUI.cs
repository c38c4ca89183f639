/*
 * Keeps the inherited currency indicator in sync with the player's hard currency. Start subscribes
 * to change events and shows the current amount without animation, each change then sets the new
 * amount, and OnDestroy unsubscribes.
 */
using UnityEngine;

namespace Our.UI
{
    public class CurrentHardCurrencyIndicatorUI : PlayerStatusBarCurrencyIndicatorBase
    {
        private const string TAG = "CurrentHardCurrencyIndicatorUI: ";

        protected void Start()
        {    
            GameData.Get().PlayerDataHandler._OnHardCurrencyChanged += OnHardCurrencyChanged;
            // The indicator is resolved in the base class's Awake, which Unity runs before Start,
            // so it is available here.
            UpdateHardCurrencyUI(GameData.Get().PlayerDataHandler.HardCurrency);
            if (CurrencyValueIndicator != null)
            {
                CurrencyValueIndicator.FastForwardAnimation();
            }
        }

        protected void OnDestroy()
        {
            GameData.Get().PlayerDataHandler._OnHardCurrencyChanged -= OnHardCurrencyChanged;
        }

        private void OnHardCurrencyChanged(int newHardCurrency, int oldHardCurrency)
        {
            // The new amount comes from the event argument rather than being re-read from the
            // handler.
            UpdateHardCurrencyUI(newHardCurrency);
        }

        private void UpdateHardCurrencyUI(int newHardCurrency)
        {
            if (CurrencyValueIndicator != null)
            {
                CurrencyValueIndicator.Value = newHardCurrency;
            }
        }
    }
}
