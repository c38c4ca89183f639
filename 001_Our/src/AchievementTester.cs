/*
 * Debug harness for achievements. On Start it starts and logs in to the social service chosen in
 * the inspector. Each frame it draws a small panel with buttons to sync, to unlock the first
 * configured achievement, and to raise a local counter. AcivementCheck compares that counter with
 * three fixed tier thresholds and requests the tiers reached.
 */
using UnityEngine;

namespace Our
{
    public class AchievementTester : MonoBehaviour
    {
        const string TAG = "AchievementTester: ";
        /// <summary>
        /// Picks the branch taken in Start. A value matching neither case skips login entirely.
        /// </summary>
        public SocialServiceType serviceType;
        int _CountingTestValue = 0;
        void Start()
        {
            switch (serviceType)
            {
                case SocialServiceType.GPGS:
                    GPGSController gpgsController = SocialController.Get().GetGPGS();
                    // The handler is attached before Login so the logged-in event is not missed.
                    // It only writes a log line.
                    SocialController.Get().OnServiceLoggedIn += (a) =>
                    {
                        Debug.Log(TAG + "testing achievements");
                    };
                    gpgsController.Initialize();
                    gpgsController.Login();
                    break;
                case SocialServiceType.GameCenter:
                    GameCenterController gameCenterController = SocialController.Get().GetGameCenter();
                    SocialController.Get().OnServiceLoggedIn += (a) =>
                    {
                        Debug.Log(TAG + "testing achievements");
                    };
                    gameCenterController.Initialize();
                    gameCenterController.Login();
                    break;
            }
        }

        void TestAchievements()
        {
            // Uses the first tier of the first collection in the map. An empty collection array or
            // tier array throws here.
            AchievementManager.Get().Unlock(AchievementManager.Get().Map.achievementsCollection[0].achievements[0].QuanolixServerID);
            AchievementManager.Get().ShowAchievementsUI();
        }
        public void AcivementCheck()
        {
            // The three checks are independent, not else-if. With the counter at 60, both L1 and
            // L2 are requested. At 250, all three are tried, and those already unlocked are
            // skipped.
            if (_CountingTestValue >= 10)
            {
                const string ACHIEVEMENT_NAME = "Junior MechanicL1";
                if (AchievementManager.Get().IsAchievementUnlocked(ACHIEVEMENT_NAME) == false)
                {
                    //Unlock
                    AchievementManager.Get().Unlock(ACHIEVEMENT_NAME);
                }
            }
            if (_CountingTestValue >= 50)
            {
                const string ACHIEVEMENT_NAME = "Junior MechanicL2";
                //Check if its already unlocked for 50 achievements
                if (AchievementManager.Get().IsAchievementUnlocked(ACHIEVEMENT_NAME) == false)
                {
                    //Unlock
                    AchievementManager.Get().Unlock(ACHIEVEMENT_NAME);
                }
            }
            if (_CountingTestValue >= 250)
            {
                const string ACHIEVEMENT_NAME = "Junior MechanicL3";
                //Check if its already unlocked for 250 achievements
                if (AchievementManager.Get().IsAchievementUnlocked(ACHIEVEMENT_NAME) == false)
                {
                    //Unlock
                    AchievementManager.Get().Unlock(ACHIEVEMENT_NAME);
                }
            }
        }

        /// <summary>
        /// OnGUI can run several times per frame. GUILayout.Button returns true only on the event
        /// that completes the click, so each click acts once.
        /// </summary>
        void OnGUI()
        {
            GUILayout.BeginArea(new Rect(100, 100, 200, 200));
            GUILayout.Label(_CountingTestValue.ToString());
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("sync"))
            {
                AchievementManager.Get().SyncAllAchievementsToCurrentPlatform();
            }
            if (GUILayout.Button("unlock"))
            {
                TestAchievements();
            }
            if (GUILayout.Button("increment"))
            {
                _CountingTestValue++;
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }
}
