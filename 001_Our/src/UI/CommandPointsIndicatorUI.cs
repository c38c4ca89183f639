/*
 * Shows the player's current command points in one status bar indicator found by its string id.
 * Start subscribes to headquarters building level changes and shows the current points with the
 * animation skipped. After that, each level change re-reads the points and sets the value, which
 * the indicator animates. OnDestroy removes the subscription.
 */
using UnityEngine;

namespace Our.UI
{
    public class CommandPointsIndicatorUI : AdditionalRequiredComponentsWithIDSource
    {
        private const string TAG = "CommandPointsIndicatorUI: ";

        private const string _CommandPointsIndicatorComponentID = "command_points_indicator";

        /// <summary>
        /// The component is looked up on every access rather than cached, and it can be null when
        /// nothing is registered under the id, so every use checks for null.
        /// </summary>
        private StatusBarIntegerValueIndicatorUI CommandPointsIndicator
        {
            get { return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_CommandPointsIndicatorComponentID); }
        }

        /// <summary>
        /// The id registered here must match the one the getter looks up, or the indicator is never
        /// found.
        /// </summary>
        protected override void OnRegisterComponentsWithID()
        {
            _ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_CommandPointsIndicatorComponentID);
        }
                
        protected void Start()
        {
            GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnHeadquartersBuildingLevelChanged;
            if (CommandPointsIndicator != null)
            {
                CommandPointsIndicator.Value = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
                // Fast-forwarding makes the first display jump straight to the current points
                // instead of animating to them.
                CommandPointsIndicator.FastForwardAnimation();
            }
        }

        protected void OnDestroy()
        {
            GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged -= OnHeadquartersBuildingLevelChanged;
        }

        /// <summary>
        /// The level arguments are ignored; the points are re-read from the handler because they
        /// depend on the new level.
        /// </summary>
        private void OnHeadquartersBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            UpdateCommandPointsUI();
        }

        private void OnLevelValueAnimationFinished(StatusBarIntegerValueIndicatorUI valueIndicator)
        {
            UpdateCommandPointsUI();
        }

        private void UpdateCommandPointsUI()
        {
            if (CommandPointsIndicator != null)
            {
                CommandPointsIndicator.Value = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
            }
        }
    }
}
