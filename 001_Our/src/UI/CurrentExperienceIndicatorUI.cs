/*
 * Drives two linked indicators, the player level and the experience within that level, so that
 * gains spanning several levels animate one level at a time. The level indicator holds a displayed
 * level that may lag behind the real level. UpdateExperiencesUI bounds the experience bar by the
 * displayed level's range and caps the value at the top of that range. Each time the experience
 * animation finishes with the real level still higher, the displayed level steps up by one and the
 * bar refills from empty. This repeats until the display catches up.
 */
using UnityEngine;

namespace Our.UI
{
    public class CurrentExperienceIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "CurrentExperienceIndicatorUI: ";

        private const string _ExperienceIndicatorUIComponentId = "experience_indicator";
        private const string _LevelIndicatorUIComponentId = "level_indicator";

        private StatusBarIntegerValueIndicatorUI ExperienceIndicatorUI
        {
            get { return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_ExperienceIndicatorUIComponentId); }
        }
        private StatusBarIntegerValueIndicatorUI LevelIndicatorUI
        {
            get { return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorUIComponentId); }
        }

        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_ExperienceIndicatorUIComponentId);
            _ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorUIComponentId);
        }
            
        protected void Start()
        {
            GameData.Get().PlayerDataHandler._OnExperienceChanged += OnExperiencesChanged;
            // Both indicators are needed; if either is missing, the finish handler is never
            // attached and nothing is displayed.
            if (LevelIndicatorUI != null && ExperienceIndicatorUI != null)
            {
                ExperienceIndicatorUI._OnAnimationFinished += OnExperienceAnimationFinished;
                // The level must be set before UpdateExperiencesUI, because the experience range
                // is taken from the displayed level value.
                LevelIndicatorUI.Value = GameData.Get().PlayerDataHandler.Level;
                UpdateExperiencesUI();

                // Both indicators are fast-forwarded so that opening the screen shows the current
                // state without replaying the level-up steps.
                LevelIndicatorUI.FastForwardAnimation();
                ExperienceIndicatorUI.FastForwardAnimation();
            }
        }

        protected void OnDestroy()
        {
            GameData.Get().PlayerDataHandler._OnExperienceChanged -= OnExperiencesChanged;
            // Same condition as in Start, so the handler is detached only when it was attached.
            if (LevelIndicatorUI != null && ExperienceIndicatorUI != null)
            {
                ExperienceIndicatorUI._OnAnimationFinished -= OnExperienceAnimationFinished;
            }
        }

        private void OnExperiencesChanged(int newExperience, int oldExperience, int newLevel, int oldLevel)
        {
            UpdateExperiencesUI();
        }

        private void UpdateExperiencesUI()
        {
            if (ExperienceIndicatorUI != null && LevelIndicatorUI != null)
            {
                // The range comes from the displayed level, not from the player's real level,
                // which lets the bar step through each level in turn.
                int level = LevelIndicatorUI.Value;
                int minLevelExperience, maxLevelExperience;
                GameData.Get().PlayerDataHandler.GetLevelExperienceRange(LevelIndicatorUI.Value, out minLevelExperience, out maxLevelExperience);
                int currentExperience = GameData.Get().PlayerDataHandler.Experience;
                if (!GameData.Get().PlayerDataHandler.IsLastLevel(level))
                {
                    // Example: displayed level 3 with range 100 to 250 and experience 400 shows a
                    // full bar at 250; the animation-finished handler then advances to level 4. On
                    // the last level there is no cap.
                    currentExperience = Mathf.Min(currentExperience, maxLevelExperience);
                }
                ExperienceIndicatorUI.Value = currentExperience;
                ExperienceIndicatorUI.MinValue = minLevelExperience;
                ExperienceIndicatorUI.MaxValue = maxLevelExperience;
            }
        }

        private void OnExperienceAnimationFinished(StatusBarIntegerValueIndicatorUI valueIndicator)
        {
            int level = GameData.Get().PlayerDataHandler.Level;
            // When the real level is not above the displayed one, the display is simply synced to
            // it.
            if (level > LevelIndicatorUI.Value)
            {
                // The displayed level advances only once the bar has reached its maximum;
                // otherwise the next animation finish checks again.
                if (ExperienceIndicatorUI.Value >= ExperienceIndicatorUI.MaxValue)
                {
                    LevelIndicatorUI.Value += 1;
                    // The bar is reset to 0 so it refills from empty; UpdateExperiencesUI then
                    // sets the capped experience and the next level's bounds.
                    ExperienceIndicatorUI.Value = 0;
                    UpdateExperiencesUI();
                }
            }
            else
            {
                LevelIndicatorUI.Value = level;
            }
        }
    }
}
