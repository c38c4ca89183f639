/*
 * Builds reminder notifications from the game's building state whenever the app loses focus, and
 * cancels them all when focus returns. It walks every data handler in GameData, keeps the building
 * ones, and picks templates from the NotificationCollection set in the inspector. Each reminder is
 * marked scheduled, given its delay in seconds and sent through that collection. Because of the
 * cancel on return, the full set is rebuilt from the current timers each time the player leaves.
 */
using UnityEngine;

namespace Our {
    public class ScheduledNotificationsSender : MonoBehaviour
    {
        private const string TAG = "ScheduledNotificationsSender: ";
        
        /// <summary>
        /// Single persistent instance. A duplicate destroys itself in Awake.
        /// </summary>
        private static ScheduledNotificationsSender _Instance;

        [SerializeField]
        protected NotificationCollection _Notifications;

        public static ScheduledNotificationsSender Get()
        {
            return _Instance;
        }

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log(
                    TAG + "Object alredy exists in scene. Destroying duplicate: " +
                    gameObject.name);

                DestroyImmediate(gameObject);

                return;
            }
        }

        /// <summary>
        /// Cancelling on return keeps reminders from firing while the game is open. Leaving
        /// schedules a fresh set from the current state.
        /// </summary>
        void OnApplicationFocus(bool focusRegained)
        {
            if (focusRegained)
            {
                Debug.Log(TAG + "Clearing notifications " + "**************************************************");

                NotificationsManager.Get().CancelAllNotifications();
            }
            else
            {
                Debug.Log(TAG + "Sending notifications " + "**************************************************");

                ScheduleNotifications();
            }
        }

        private void ScheduleNotifications()
        {
            // Handlers that are not BuildingDataHandlerBase are skipped.
            foreach (GameDataHandlerBase dataHandler in GameData.Get().AllDataHandlers.Values)
            {
                BuildingDataHandlerBase building = dataHandler as BuildingDataHandlerBase;

                if (building != null)
                {
                    ScheduleBuildingNotifications(building);
                }
            }
        }

        private void ScheduleBuildingNotifications(BuildingDataHandlerBase building)
        {
            // Buildings not yet built get no reminders unless they are under construction.
            if (!building.IsBuildingBuilt && !building.IsUpgrading) {
                return;
            }

            NotificationInfo n;

            // The text gets the level being reached, so a building at level 3 that is upgrading
            // shows 4.
            if (building.IsUpgrading)
            {
                n = _Notifications.GetNotification(NotificationType.BuildingUpgradeOrConstructionCompleted);
                n.FormatText(building.BuildingName, building.BuildingLevel + 1);
                // The float-to-int cast drops the fraction, so 59.9 seconds becomes 59.
                SendScheduledNotification(n, (int)building.RemainingSecondsToUpgrade);
            }

            // A building can add more than one reminder, since the upgrade check and each type
            // check below run independently.
            HospitalBuildingDataHandler hospital = building as HospitalBuildingDataHandler;
            if (hospital && hospital.IsHealingSoldiers())
            {
                n = _Notifications.GetNotification(NotificationType.AllSoldiersHealed);
                SendScheduledNotification(n, (int)hospital.CalcRemainingSecondsToHealAllSoldiers());
            }

            CoverInstituteBuildingDataHandler coverInstitute = building as CoverInstituteBuildingDataHandler;
            if (coverInstitute != null && coverInstitute.IsCreatingCovers())
            {
                n = _Notifications.GetNotification(NotificationType.AllCoverConstructionsFinished);
                SendScheduledNotification(n, (int)coverInstitute.CalculateCurrentlyCreatedCoversTimeRemaining());
            }

            ScrapyardBuildingDataHandler scrapyard = building as ScrapyardBuildingDataHandler;

            // Each ongoing mission slot with a timer gets its own reminder. Slots whose timer is
            // null are skipped.
            if (scrapyard != null)
            {
                // Stays 0 when no mission is running.
                float longestTimeToCompleteMissionsSeconds = 0;

                n = _Notifications.GetNotification(NotificationType.ScrapYardMissionCompleted);

                for (int i = 0; i < scrapyard.GetOngoingScoutMissionSlotCount(); i++)
                {
                    IRemainingTime timer = scrapyard.GetOngoingScoutMissionTimer(i);

                    if (timer == null) {
                        continue;
                    }

                    float missionCompletedTimer = timer.GetRemainingTimeSecons();
                    SendScheduledNotification(n, (int)missionCompletedTimer);

                    if (missionCompletedTimer > longestTimeToCompleteMissionsSeconds)
                    {
                        longestTimeToCompleteMissionsSeconds = missionCompletedTimer;
                    }
                }

                // Uses the longest mission time. With missions of 120 and 300 seconds, the
                // resource reminder is set for 300 seconds. With no missions it is set for 0.
                if (scrapyard.IsGeneratingResourcesCompleted())
                {
                    n = _Notifications.GetNotification(NotificationType.ScrapYardResourceIsFull);
                    SendScheduledNotification(n, (int)longestTimeToCompleteMissionsSeconds);
                }
            }
        }

        /// <summary>
        /// Writes the flag and delay onto the object it is given, then sends it. In the scrapyard
        /// loop the same object is reused and its seconds are overwritten before each send.
        /// </summary>
        private void SendScheduledNotification(NotificationInfo notification, int timeSeconds)
        {
            notification.scheduled = true;
            notification.seconds = timeSeconds;

            _Notifications.Send(notification);
        }
    }
}
