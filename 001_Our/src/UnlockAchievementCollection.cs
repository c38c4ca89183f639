/*
 * Serializable helper that indexes an AchievementMap's collections by type and routes unlock
 * events to rewards. Initialize fills CollectionDic. RegisterEventHandler attaches Reward to the
 * manager's unlock event, so each successful unlock grants the hard currency of the tier it
 * belongs to.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Our
{
    [System.Serializable]
    public class UnlockAchievementCollection
    {
        const string TAG = "UnlockAchievementCollection";
        public AchievementMap Achievements;
        public Dictionary<AchievementType, AchievementCollectionData> CollectionDic = new Dictionary<AchievementType, AchievementCollectionData>();

        public void Initialize()
        {
            foreach (AchievementCollectionData collection in Achievements.achievementsCollection)
            {
                // Dictionary.Add throws if two collections share a type, or if Initialize runs
                // twice on the same instance.
                CollectionDic.Add(collection.type, collection);
            }
        }
        public void RegisterEventHandler()
        {
            // AchievementManager.Get() must already return an instance, or this line throws.
            AchievementManager.Get()._OnAchievementUnlocked += Reward;
        }
        public void UnRegisterEventHandler()
        {
            AchievementManager.Get()._OnAchievementUnlocked -= Reward;
        }
        /// <summary>
        /// Stops at the first collection holding the ID and lets that collection grant the
        /// currency. An ID found in no collection grants nothing.
        /// </summary>
        void Reward(string achievementID)
        {
            AchievementData achievementData = null;
            foreach (AchievementCollectionData collection in Achievements.achievementsCollection)
            {
                achievementData = System.Array.Find(collection.achievements, x => x.QuanolixServerID == achievementID);
                if (achievementData != null)
                {
                    collection.Reward(achievementID);
                    break;
                }
            }
        }
    }
}
