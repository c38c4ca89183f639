/*
 * Indicator variant that accepts any data handler implementing IPlayerSpawnableUnit and shows that
 * unit's big icon with the count, through the base class Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using Our;

namespace Our.UI
{
    public class BattleStatsUnitIndicator : BattleStatsElementIndicatorBase
    {
        private const string TAG = "BattleStatsUnitIndicator: ";

        public override bool CanIndicate(object dataHandler)
        {
            return (dataHandler as IPlayerSpawnableUnit) != null;
        }

        public override void Indicate(object dataHandler, int usageCount)
        {
            IPlayerSpawnableUnit unit = dataHandler as IPlayerSpawnableUnit;
            Initialize(unit.SpawnableUnitBigIcon, usageCount);
        }
    }
}
