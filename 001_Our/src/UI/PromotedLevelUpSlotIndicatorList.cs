/*
 * Builds and orders the indicators for slots not yet available: one per slot that a future level
 * unlocks, and one per premium slot still purchasable. The data can come from a SlotsDataHandler
 * or from explicit level values with a slot-count delegate, and both paths end in one private
 * Configure. That method reuses existing indicator instances where possible, creates or destroys
 * instances to match the needed counts, and assigns sibling indices under the given parent.
 * Premium purchase clicks are routed back to the stored handler.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
    [System.Serializable]
    public class PromotedLevelUpSlotIndicatorList
    {
        private const string TAG = "PromotedLevelUpSlotIndicatorList: ";

        [SerializeField] [Tooltip("Prefab for indicators of slots which will be unlocked by leveling up.")]
        private PromotedLevelUpSlotIndicator _PromotedLevelUpSlotIndicatorPrefab;
        [SerializeField] [Tooltip("Prefab for indicators of slots which can be purchased by hard currency.")]
        private PromotedPremiumSlotIndicator _PromotedPremiumSlotIndicatorPrefab;
        /// <summary>
        /// If _MoveAllPremiumSlotAtBeginning is also set, it takes precedence over this flag.
        /// </summary>
        [SerializeField] [Tooltip("If checkecked, first premium slot will be moved to first position of all promoted slots.")]
        private bool _MoveFirstPremiumSlotAtBeginning;
        [SerializeField] [Tooltip("If checkecked, all premium slots will be moved to first position of all promoted slots.")]
        private bool _MoveAllPremiumSlotAtBeginning;
    
        private List<PromotedLevelUpSlotIndicator> _FutureSlotIndicators = new List<PromotedLevelUpSlotIndicator>();
        private List<PromotedPremiumSlotIndicator> _PremiumSlotIndicators = new List<PromotedPremiumSlotIndicator>();
        private SlotsDataHandler _SlotsDataHandler;

        /// <summary>
        /// Returns the total slot count at a level. Configure compares consecutive levels to find
        /// how many slots each level adds.
        /// </summary>
        public delegate int GetNumberOfSlotsForLevelDelegte(int level);
    
        /// <summary>
        /// Reads every input from the handler, including the remaining premium slot count. The
        /// handler is stored for purchase costs and purchase clicks.
        /// </summary>
        public void Configure(SlotsDataHandler slotsDataHandler, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex)
        {
            _SlotsDataHandler = slotsDataHandler;
            Configure(
                slotsDataHandler.GetEffectiveLevelForSlotCount(),
                slotsDataHandler.GameDataWithSlots.MaxLevel,
                slotsDataHandler.GetRemainingPremiumSlotsForPurchase(),
                slotsDataHandler.GameDataWithSlots.GetNumberOfSlotsForLevel,
                slotIndicatorParent,
                firstSlotIndicatorSiblingIndex,
                slotsDataHandler.GameDataWithSlots.BuildingName
                );
        }
    
        /// <summary>
        /// Without a handler, the premium count is zero. Existing premium indicators are destroyed
        /// if the premium prefab is set.
        /// </summary>
        public void Configure(int currentLevel, int maxLevel, GetNumberOfSlotsForLevelDelegte getNumberOfSlotsForLevel, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex, string buildingName)
        {
            _SlotsDataHandler = null;
            Configure(currentLevel, maxLevel, 0, getNumberOfSlotsForLevel, slotIndicatorParent, firstSlotIndicatorSiblingIndex, buildingName);
        }
    
        private void Configure(int currentLevel, int maxLevel, int premiumSlotsCount, GetNumberOfSlotsForLevelDelegte getNumberOfSlotsForLevel, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex, string buildingName)
        {
            // Entries for indicators whose GameObjects were destroyed elsewhere are dropped, so
            // index-based reuse only sees live instances.
            _FutureSlotIndicators.RemoveAll(o => o == null);
            _PremiumSlotIndicators.RemoveAll(o => o == null);
            if (_PromotedLevelUpSlotIndicatorPrefab != null)
            {
                // Starts from the slot count already owned. A level below 1 counts as owning none.
                int lastSlotCount = (currentLevel >= 1 ? getNumberOfSlotsForLevel(currentLevel) : 0);
                int indicatorIndex = 0;
                _FutureSlotIndicators.RemoveAll(o => o == null);
                // Example: current level 2 has 3 slots, level 3 has 3, level 4 has 5, and the max
                // is 4. Level 3 adds nothing. Level 4 creates two indicators with Level 4, leaving
                // indicatorIndex at 2. A level with fewer slots than the running maximum adds
                // nothing and does not lower lastSlotCount.
                for (int iLevel = currentLevel + 1; iLevel <= maxLevel; iLevel++)
                {
                    int slotCount = getNumberOfSlotsForLevel(iLevel);
                    if (slotCount > lastSlotCount)
                    {
                        for (int i = lastSlotCount; i < slotCount; i++)
                        {
                            int freeSlotIndicatorIndex = indicatorIndex;
                            PromotedLevelUpSlotIndicator slotIndicator = GetNewSlotIndicator(freeSlotIndicatorIndex);
                            indicatorIndex++;
                            slotIndicator.transform.SetParent(slotIndicatorParent, false);
                            slotIndicator.Level = iLevel;
                        }
                        lastSlotCount = slotCount;
                    }
                }
            
                //Trim list to required size.
                while (_FutureSlotIndicators.Count > indicatorIndex)
                {
                    // If the level-up prefab is unset, this whole block is skipped, and existing
                    // level-up indicators are kept and re-ordered below.
                    GameObject.Destroy(_FutureSlotIndicators.Last().gameObject);
                    _FutureSlotIndicators.RemoveLast();
                }
            }
            if (_PromotedPremiumSlotIndicatorPrefab != null)
            {
                // Premium indicators are not reused by index. The list is grown with new instances
                // or shrunk from the end until it matches the count.
                while (premiumSlotsCount > _PremiumSlotIndicators.Count)
                {
                    PromotedPremiumSlotIndicator slotIndicator = GetNewPremiumSlotIndicator();
                    slotIndicator.transform.SetParent(slotIndicatorParent, false);
                }
                while (_PremiumSlotIndicators.Count > premiumSlotsCount)
                {
                    GameObject.Destroy(_PremiumSlotIndicators.Last().gameObject);
                    _PremiumSlotIndicators.RemoveLast();
                }
            }
            // Level-up indicators are placed first, in list order, from
            // firstSlotIndicatorSiblingIndex onward, followed by premium ones.
            int siblingIndex = firstSlotIndicatorSiblingIndex;
            for (int i = 0; i < _FutureSlotIndicators.Count; i++)
            {
                bool visible = false;
                int purchaseCost = 0;
                _FutureSlotIndicators[i].Configure(visible, purchaseCost, buildingName);
                _FutureSlotIndicators[i].transform.SetSiblingIndex(siblingIndex++);
            }
            for (int i = 0; i < _PremiumSlotIndicators.Count; i++)
            {
                // Only the first premium indicator shows its purchase part, and only with a
                // handler. It alone gets the cost from the handler, while the others get 0.
                bool visible = (i == 0 && _SlotsDataHandler != null);
                int purchaseCost = (visible ? _SlotsDataHandler.GetPurchasePremiumSlotCost() : 0);
                _PremiumSlotIndicators[i].Configure(visible, purchaseCost);
                _PremiumSlotIndicators[i].transform.SetSiblingIndex(siblingIndex++);
            }
            if (_MoveAllPremiumSlotAtBeginning)
            {
                for (int i = 0; i < _PremiumSlotIndicators.Count; i++)
                {
                    // These indices count from the parent's first child, not from
                    // firstSlotIndicatorSiblingIndex.
                    _PremiumSlotIndicators[i].transform.SetSiblingIndex(i);
                }
            }
            else if (_MoveFirstPremiumSlotAtBeginning && _FutureSlotIndicators.Count > 0 && _PremiumSlotIndicators.Count > 0)
            {
                // The first premium indicator takes the position of the first level-up indicator,
                // which shifts the level-up indicators one place later.
                _PremiumSlotIndicators[0].transform.SetSiblingIndex(_FutureSlotIndicators[0].transform.GetSiblingIndex());
            }
        }

        /// <summary>
        /// Destroys and forgets only the level-up indicators. Premium indicators are left in place.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < _FutureSlotIndicators.Count; i++)
            {
                GameObject.Destroy(_FutureSlotIndicators[i].gameObject);
            }
            _FutureSlotIndicators.Clear();
        }

        /// <summary>
        /// Returns the existing instance at this index, or instantiates the prefab and appends it.
        /// Indices are requested in order from 0 on a compacted list, so the appended instance
        /// lands at the requested index.
        /// </summary>
        private PromotedLevelUpSlotIndicator GetNewSlotIndicator(int freeSlotIndicatorIndex)
        {
            PromotedLevelUpSlotIndicator promotedSlot = null;
            if (_FutureSlotIndicators.IsValidIndex(freeSlotIndicatorIndex))
            {
                promotedSlot = _FutureSlotIndicators[freeSlotIndicatorIndex];
            }
            if (promotedSlot == null)
            {
                GameObject gameObject = GameObject.Instantiate(_PromotedLevelUpSlotIndicatorPrefab.gameObject) as GameObject;
                promotedSlot = gameObject.GetOrAddComponent<PromotedLevelUpSlotIndicator>();
                _FutureSlotIndicators.Add(promotedSlot);
            }
            return promotedSlot;
        }

        private PromotedPremiumSlotIndicator GetNewPremiumSlotIndicator()
        {
            GameObject gameObject = GameObject.Instantiate(_PromotedPremiumSlotIndicatorPrefab.gameObject) as GameObject;
            PromotedPremiumSlotIndicator promotedSlot = gameObject.GetOrAddComponent<PromotedPremiumSlotIndicator>();
            _PremiumSlotIndicators.Add(promotedSlot);
            // Each new premium indicator forwards its purchase click to this list, which calls the
            // stored handler.
            promotedSlot._OnPurchaseSlotButtonClicked += OnPurchasePremiumSlotButtonClicked;
            return promotedSlot;
        }

        private void OnPurchasePremiumSlotButtonClicked()
        {
            _SlotsDataHandler.PurchasePremiumSlot();
        }
    }
}
