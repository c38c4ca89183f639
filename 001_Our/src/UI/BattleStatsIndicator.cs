/*
 * Builds a row of indicators from battle statistics. Each unit entry gets one indicator, then each
 * commander ability entry, placed at consecutive sibling indices under a configured parent.
 * Indicators shown by the previous call are recycled through a pool. GetNewIndicator first reuses
 * a pooled indicator whose CanIndicate accepts the data handler, and otherwise instantiates the
 * first prefab that accepts it. Pooled indicators left unused after a call are deactivated, not
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Our.UI;

namespace Our.UI
{
    public class BattleStatsIndicator : MonoBehaviour
    {
        private const string TAG = "BattleStatsIndicator: ";

        [SerializeField]
        private UIComponents _UIComponents;

        [SerializeField]
        private List<BattleStatsElementIndicatorBase> _IndicatorPrefabs = new List<BattleStatsElementIndicatorBase>();
        private List<BattleStatsElementIndicatorBase> _Indicators = new List<BattleStatsElementIndicatorBase>();
        private List<BattleStatsElementIndicatorBase> _IndicatorsPool = new List<BattleStatsElementIndicatorBase>();

        public void SetBattleStats(BattleStats battleStats)
        {
            // Everything shown last time goes back into the pool, so this call can match it again.
            _IndicatorsPool.AddRange(_Indicators);
            _Indicators.Clear();

            // Drops entries whose objects were destroyed; Unity's object equality treats those as
            // null.
            _IndicatorsPool.RemoveAll(i => i == null);

            // Units come first, then abilities. For example, two units and one ability get sibling
            // indices 0, 1 and 2.
            int indicatorIndex = 0;
            
            foreach (BattleStats.UnitStats unitStats in battleStats.UnitsStats)
            {
                AddIndicator(indicatorIndex++, unitStats._DataHandler, unitStats._DeployedCount);
            }

            foreach (BattleStats.CommanderAbilityStats commanderAbilityStats in battleStats.CommanderAbilitiesStats)
            {
                AddIndicator(indicatorIndex++, commanderAbilityStats._DataHandler, commanderAbilityStats._UsageCount);
            }

            // Whatever is left in the pool matched nothing this time. It is hidden and kept for
            // the next call.
            for(int i = 0; i < _IndicatorsPool.Count; i++) {
                _IndicatorsPool[i].gameObject.SetActive(false);
            }
        }

        private static int FindIndicatorIndex(List<BattleStatsElementIndicatorBase> indicators, object dataHandler)
        {
            int result = -1;
            // The loop stops after the first match, so entries earlier in the list take priority.
            // If nothing matches, the result stays -1.
            for (int i = 0; !result.IsValidIndex() && i < indicators.Count; i++)
            {
                if (indicators[i].CanIndicate(dataHandler))
                    result = i;
            }
            return result;
        }

        private BattleStatsElementIndicatorBase GetNewIndicator(object dataHandler)
        {
            BattleStatsElementIndicatorBase result = null;

            // The pool is searched before the prefabs, so existing objects are reused before new
            // ones are instantiated.
            int index = FindIndicatorIndex(_IndicatorsPool, dataHandler);
            if (index.IsValidIndex())
            {
                result = _IndicatorsPool[index];
                _IndicatorsPool.RemoveAt(index);
            }

            if (result == null)
            {
                index = FindIndicatorIndex(_IndicatorPrefabs, dataHandler);
                if (index.IsValidIndex())
                {
                    BattleStatsElementIndicatorBase indicatorPrefab = _IndicatorPrefabs[index];
                    var indicatorObject = OurPrefabUtils.Instatiate(indicatorPrefab.gameObject) as UnityEngine.GameObject;
                    result = indicatorObject.GetComponent<BattleStatsElementIndicatorBase>();
                }
            }

            // When neither the pool nor the prefabs match, nothing is tracked and null is
            // returned.
            if (result == null)
            {
                Debug.LogError(TAG + "Couldn't find indicator for {0}!".Format_(dataHandler), this);
            } else 
            {
                _Indicators.Add(result);
            }
            
            return result;
        }

        private BattleStatsElementIndicatorBase AddIndicator(int indicatorIndex, object dataHandler, int usageCount)
        {
            BattleStatsElementIndicatorBase indicator = GetNewIndicator(dataHandler);
            // Passing false keeps the indicator's local layout values under the new parent instead
            // of preserving its world position.
            indicator.transform.SetParent(_UIComponents._IndicatorParent, false);
            // The sibling index is set on every call, so a reused indicator moves to its new
            // entry's position.
            indicator.transform.SetSiblingIndex(indicatorIndex);
            indicator.gameObject.SetActive(true);
            indicator.Indicate(dataHandler, usageCount);
            return indicator;
        }

        [Serializable]
        struct UIComponents
        {
            public Transform _IndicatorParent;
        }
    }

}
