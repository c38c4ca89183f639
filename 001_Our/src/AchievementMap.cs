using System.Linq;
using UnityEngine;

namespace Our
{
    public class AchievementMap : ScriptableObject
    {
        const string TAG = "AchievementMap: "; 

        public AchievementCollectionData[] achievementsCollection;

        public bool Exist(string achievementName)
        {
            foreach (AchievementCollectionData i in achievementsCollection)
            {
                if (i.achievements.Any(x => x.QuanolixServerID == achievementName)) return true;
            }
            return false;
        }
        public string GetStoreDependentAchievementID(string achievementName)
        {
            string storeDependentAchievementID = null;

            #if UNITY_IOS
                storeDependentAchievementID = GetGameCenterID(achievementName);
            #elif UNITY_ANDROID
                storeDependentAchievementID = GetGooglePlayID(achievementName);
            #else
                storeDependentAchievementID = GetGooglePlayID(achievementName);
            #endif

            return storeDependentAchievementID;
        }
        string GetGooglePlayID(string achievementName)
        {
            string googlePlayID = null;
            AchievementData achievement = null;
            foreach (AchievementCollectionData i in achievementsCollection)
            {
                achievement = System.Array.Find(i.achievements, x=>x.QuanolixServerID == achievementName);
                if (achievement != null) break;
            }
            if (achievement != null)
            {
                googlePlayID = achievement.GooglePlayID;
            }
            return googlePlayID;
        }

        string GetGameCenterID(string achievementName)
        {
            string gameCenterID = null;
            AchievementData achievement = null;
            foreach (AchievementCollectionData i in achievementsCollection)
            {
                achievement = System.Array.Find(i.achievements, x => x.QuanolixServerID == achievementName);
                if (achievement != null) break;
            }
            if (achievement != null)
            {
                gameCenterID = achievement.GameCenterID;
            }
            return gameCenterID;
        }

    }
}
