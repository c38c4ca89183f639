/*
 * Keeps a pool of DailyQuestIndicator rows and a matching pool of position slots, one pair per
 * quest, grown on demand and only hidden when unused. While the screen is visible it listens to
 * DailyQuests updates; each refresh hands quest i to indicator i, hides unused pairs, sorts the
 * indicators with DailyQuestIndicator.Compare and sends the i-th sorted indicator to the i-th
 * slot. Reordering therefore moves indicators toward new slots, except when the screen becomes
 * visible, where positions are fast-forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class DailyQuestsListGUI : ScreenComponentBase
    {
        private const string TAG = "DailyQuestsListGUI: ";

        [SerializeField]
        DailyQuestIndicator _IndicatorPrefab;
        [SerializeField]
        RectTransform _IndicatorPositionPrefab;
        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _QuestIndicatorParentComponentID = "quest_indicator_parent";
        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), true)]
        protected string _QuestIndicatorPositionParentComponentID = "quest_indicator_position_parent";

        RectTransform _QuestIndicatorParent;
        RectTransform _QuestIndicatorPositionParent;
        /// <summary>
        /// These three lists grow together in CreateNewIndicator, so they always have the same
        /// length and index i in each refers to the same pair.
        /// </summary>
        List<DailyQuestIndicator> _Indicators = new List<DailyQuestIndicator>();
        List<DailyQuestIndicator> _SortedIndicators = new List<DailyQuestIndicator>();
        List<RectTransform> _PositionIndicators = new List<RectTransform>();
        /// <summary>
        /// Starts at int.MinValue so the first UpdateIndicators call always forces a canvas update.
        /// </summary>
        private int _LastQuestCount = int.MinValue;

        void UpdateComponentsWithID()
        {
            _QuestIndicatorParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_QuestIndicatorParentComponentID);
            _QuestIndicatorPositionParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_QuestIndicatorPositionParentComponentID);
        }

        /// <summary>
        /// Own components are resolved before the base Awake runs.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();
        }

        /// <summary>
        /// Subscription lasts only while the screen is visible; the first refresh passes true so
        /// indicators snap to their slots instead of animating.
        /// </summary>
        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            DailyQuests.Get()._OnDailyQuestsUpdate += OnDailyQuestsUpdate;

            UpdateIndicators(true);
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            DailyQuests.Get()._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;
        }

        /// <summary>
        /// Example: with 5 pooled indicators and 3 quests, indicators 0 to 2 are shown and updated,
        /// slots 3 and 4 are hidden and their sorted entries set to null.
        /// </summary>
        void UpdateIndicators(bool fastForward)
        {
            UserDailyQuestsData dailyQuestsData = DailyQuests.Get().GetDailyQuestsData();
            // Missing quest data counts as zero quests, which hides every pooled indicator.
            int questsCount = (dailyQuestsData != null) ? dailyQuestsData._Quests.Length : 0;

            while (questsCount > _Indicators.Count)
            {
                CreateNewIndicator();
            }

            int indicatorCount = _Indicators.Count;

            for (int i = 0; i < questsCount; ++i)
            {
                DailyQuestIndicator indicator = _Indicators[i];

                indicator.gameObject.SetActive(true);
                indicator.UpdateIndicator(dailyQuestsData._Quests[i]);
                // The sorted list is fully rewritten from _Indicators on each call, so the
                // previous sort order does not carry over.
                _SortedIndicators[i] = indicator;
                _PositionIndicators[i].gameObject.SetActive(true);
            }

            for (int i = questsCount; i < indicatorCount; ++i)
            {
                _Indicators[i].gameObject.SetActive(false);
                _SortedIndicators[i] = null;
                _PositionIndicators[i].gameObject.SetActive(false);
            }

            // Null entries take the Null sort value, which places them after every indicator whose
            // state is finished, in progress or claimed, so the first questsCount entries are the
            // visible indicators.
            _SortedIndicators.Sort(DailyQuestIndicator.Compare);

            // Indicator pos parent rect transform values are early in the beginning, which makes indicators
            // animate quite a lot which looks questionable. By calling this method we make indicator positions
            // look correct. More information: http://forum.unity3d.com/threads/too-late-to-force-update-canvas-to-prevent-graphics-to-jump-after-scene-is-loaded.422650/#post-2761479
            if (_LastQuestCount != questsCount)
            {
                Canvas.ForceUpdateCanvases();
                _LastQuestCount = questsCount;
            }

            // Pairs the sorted order with slot order: the first sorted indicator goes to the first
            // slot.
            for (int i = 0; i < questsCount; ++i)
            {
                _SortedIndicators[i].UpdatePosition(_PositionIndicators[i]);

                if (fastForward)
                {
                    _SortedIndicators[i].FastForwardPosition();
                }
            }
        }

        /// <summary>
        /// Creates one indicator and one position slot together; parenting with worldPositionStays
        /// false keeps the prefabs' local layout.
        /// </summary>
        void CreateNewIndicator()
        {
            GameObject indicatorGO = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
            DailyQuestIndicator indicator = indicatorGO.GetOrAddComponent<DailyQuestIndicator>();
            indicator.transform.SetParent(_QuestIndicatorParent, false);
            indicator.transform.SetAsLastSibling();

            _Indicators.Add(indicator);
            _SortedIndicators.Add(indicator);

            GameObject indicatorPosGO = OurPrefabUtils.Instatiate(_IndicatorPositionPrefab.gameObject) as GameObject;
            RectTransform indicatorPos = indicatorPosGO.gameObject.GetOrAddComponent<RectTransform>();
            indicatorPos.SetParent(_QuestIndicatorPositionParent, false);

            _PositionIndicators.Add(indicatorPos);
        }

        /// <summary>
        /// Update events refresh without fast-forward so indicators animate to new positions.
        /// </summary>
        void OnDailyQuestsUpdate()
        {
            UpdateIndicators(false);
        }
    }
}
