/*
 * Displays the player's level in one status bar indicator found by its id. Start subscribes to
 * level changes, sets the current level and skips the animation for that first display. Later
 * changes set the new level from the event and let it animate, and OnDestroy removes the handler.
 */
using UnityEngine;

namespace Our.UI
{
    public class CurrentLevelIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "CurrentLevelIndicatorUI: ";
        private const string _LevelIndicatorComponentID = "level_indicator";

        private StatusBarIntegerValueIndicatorUI ValueIndicatorUI
        {
            get { return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorComponentID); }
        }

        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorComponentID);
        }
                
        protected void Start()
        {
            GameData.Get().PlayerDataHandler._OnLevelChanged += OnLevelChanged;
            // UpdateLevelUI checks for null itself, so the fast-forward below needs its own check.
            UpdateLevelUI(GameData.Get().PlayerDataHandler.Level);
            if (ValueIndicatorUI != null)
            {
                ValueIndicatorUI.FastForwardAnimation();
            }
        }

        protected void OnDestroy()
        {
            GameData.Get().PlayerDataHandler._OnLevelChanged -= OnLevelChanged;
        }

        private void OnLevelChanged(int newLevel, int oldLevel)
        {
            UpdateLevelUI(newLevel);
        }

        /// <summary>
        /// When the indicator is not registered, level changes are silently ignored.
        /// </summary>
        private void UpdateLevelUI(int newLevel)
        {
            if (ValueIndicatorUI != null)
            {
                ValueIndicatorUI.Value = newLevel;
            }
        }
    }
}
