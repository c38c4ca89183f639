using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public class AchievementCollectionData 
    {
        public AchievementType type;
        /// <summary>
        /// Used when need to check that done dependent achievement to it
        /// </summary>
        public AchievementType dependsOn;
        public AchievementData[] achievements;

        public void Reward(string achievementID)
        {
            foreach (AchievementData j in achievements)
            {
                if (j.QuanolixServerID == achievementID)
                {
                    // Every entry with this ID pays out, so duplicate IDs within one category
                    // reward more than once.
                    GameData.Get().PlayerDataHandler.AddHardCurrency(j.HardCurrencyReward);
                }
            }
        }
        /// <summary>
        /// It applies first achievement which score is equal 
        /// or less than achievementQualificationCount and 
        /// if there is a dependent one previously applied
        /// </summary>
        public void TryToApplyAchievement(int count)
        {
            // Returns the first category of type dependsOn, even when it equals this category's
            // own type.
            AchievementCollectionData achievementDependsOn = AchievementManager.Get().GetAchievement(dependsOn);
            int previousAchievementScroe = 0;
            if (achievementDependsOn != null)
                previousAchievementScroe = achievementDependsOn.achievements[achievementDependsOn.achievements.Length-1].QualificationCount;

            foreach (AchievementData achievementData in achievements)
            {
                // Tiers are checked in array order and only the first locked one that qualifies
                // unlocks per call, so order tiers by ascending count.
                if (achievementData.QualificationCount <= count - previousAchievementScroe
                    && AchievementManager.Get().IsAchievementUnlocked(achievementData.QuanolixServerID) == false)
                {
                    // Unlock is asynchronous, so a second call before it completes can request the
                    // same tier again.
                    AchievementManager.Get().Unlock(achievementData.QuanolixServerID);
                    break;
                }
            }
        }
    }
}
