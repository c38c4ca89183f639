/*
 * Battle stats indicator for commander abilities: CanIndicate accepts only a
 * CommanderAbilityDataHandler, and Indicate hands its StandardIcon and the usage count to the base
 * Initialize.
 */
namespace Our.UI
{
    // Used as the indicator element in the battle stats "secondary" section
    public class BattleStatsCommanderAbilityIndicator : BattleStatsElementIndicatorBase
    {
        private const string TAG = "BattleStatsCommanderAbilityIndicator: ";

        public override bool CanIndicate(object dataHandler)
        {
            return dataHandler as CommanderAbilityDataHandler != null;
        }

        public override void Indicate(object dataHandler, int usageCount)
        {
            // Any other type yields null here, so CanIndicate must pass first.
            CommanderAbilityDataHandler abilityDataHandler = dataHandler as CommanderAbilityDataHandler;
            Initialize(abilityDataHandler.StandardIcon, usageCount);
        }
    }
}
