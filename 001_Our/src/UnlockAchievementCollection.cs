using UnityEngine;
using System.Collections.Generic;
namespace Our
{
    [System.Serializable]
    public class UnlockAchievementCollection
    {
        const string TAG = "UnlockAchievementCollection";
        public AchievementMap Achievements;
        /// <summary>
        /// Filled by Initialize; a type listed twice makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<AchievementType, AchievementCollectionData> CollectionDic = new Dictionary<AchievementType, AchievementCollectionData>();

        public void Initialize()
        {
            foreach (AchievementCollectionData i in Achievements.achievementsCollection)
            {
                CollectionDic.Add(i.type, i);
            }
        }
        public void RegisterEventHandler()
        {
            // Each unlock grants currency once per subscription, so registering twice doubles the
            // reward.
            AchievementManager.Get()._OnAchievementUnlocked += Reward;
        }
        public void UnRegisterEventHandler()
        {
            AchievementManager.Get()._OnAchievementUnlocked -= Reward;
        }
        void Reward(string achievementID)
        {
            AchievementData achievementData = null;
            // Stops at the first category holding this ID; an ID shared between categories rewards
            // only the first.
            foreach (AchievementCollectionData j in Achievements.achievementsCollection)
            {
                achievementData = System.Array.Find(j.achievements, x => x.QuanolixServerID == achievementID);
                if (achievementData != null)
                {
                    j.Reward(achievementID);
                    break;
                }
            }
        }
    }
}
