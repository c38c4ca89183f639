/*
 * Wraps the UTNotifications library as a single persistent object that posts, schedules, cancels
 * and hides local notifications. Callers can take local IDs from an allocator whose range sits
 * below the push minimum set in the inspector. When the library delivers notifications, each one
 * is wrapped in a NotificationInfo and its ID is freed for reuse. The whole batch then goes to
 * subscribers of OnNotificationsReceived. In the editor, setup is skipped, so no library manager
 * or allocator exists there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UTNotifications;

namespace Our {
	public class NotificationsManager : MonoBehaviour {
        private const string TAG = "NotificationsManager: ";

        private static NotificationsManager _Instance = null;

        private UTNotifications.Manager _UTNotificationsManager;
        private NotificationIDAllocator _IDAllocator;
        private bool _IsInitialized = false;

		#region Editor properties.

		public bool IsInitialized
		{
			get
			{
				return _IsInitialized;
			}
		}

        [Tooltip("This is the minimum ID which the library assigns to received push notifications from server.\nIDs below this can be used for local notifications.")]
        [SerializeField]
        protected int _MinPushNotificationID;

        [Tooltip("IDs below this are reserved for scheduled notifications")]
        [SerializeField]
        protected int _MinLocalNotificationID;

		#endregion


        /// <summary>
        /// Raised once per batch with the parsed list.
        /// </summary>
        public event Action<List<NotificationInfo>> OnNotificationsReceived;

        public static NotificationsManager Get()
        {
            return _Instance;
        }

        /// <summary>
        /// A duplicate destroys itself and returns before any setup, so only the first instance
        /// subscribes to the library. Example: a local minimum of 1 and a push minimum of 1000 give
        /// the allocator the range 1..999.
        /// </summary>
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

            if (Application.isEditor)
            {
                Debug.Log(TAG + "Notifications not supported in UnityEditor, skipping initialization.");
            }
            else
            {
                // Local IDs are handed out from the local minimum up to just below the push minimum,
                // keeping them apart from IDs the library gives to push notifications.
                _IDAllocator = new NotificationIDAllocator(_MinLocalNotificationID, _MinPushNotificationID - 1);
                Initialize();
            }
        }

        /// <summary>
        /// Removes the handler added in Initialize, so the library's event no longer points at this
        /// destroyed object.
        /// </summary>
        void OnDestroy()
        {
            if (_UTNotificationsManager != null)
            {
                _UTNotificationsManager.OnNotificationsReceived -= NotificationsReceived;
            }
        }

        /// <summary>
        /// Returns the allocator's min−1 value when every local ID is in use.
        /// </summary>
        public int GetFreeID()
        {
            return _IDAllocator.GetNextID();
        }

        /// <summary>
        /// Takes the library's singleton and passes it the push minimum. IsInitialized mirrors the
        /// result. The received handler is added only on success, so after a failure no incoming
        /// notifications reach this class.
        /// </summary>
        public bool Initialize()
        {
            _UTNotificationsManager = UTNotifications.Manager.Instance;
            bool success = _UTNotificationsManager.Initialize(true, _MinPushNotificationID, true);
            _IsInitialized = success;

            if (!success)
            {
                Debug.LogError(TAG + " UTNotifications could not be initialized successfully");
                return false;
            }

            _UTNotificationsManager.OnNotificationsReceived += NotificationsReceived;

            return true;
        }

        /// <summary>
        /// The caller chooses the ID. Passing one from GetFreeID lets it be freed again when the
        /// notification comes back.
        /// </summary>
        public void SendLocalNotification(string title, string text, int id, Dictionary<string, string> userData = null, string profile = null)
        {
            _UTNotificationsManager.PostLocalNotification(title, text, id, userData, profile);
        }

        /// <summary>
        /// seconds is the delay before firing. The wrapper only reorders the arguments for the
        /// library call.
        /// </summary>
        public void ScheduleNotification(string title, string text, int seconds, int id,
                                         Dictionary<string, string> userData = null, string profile = null)
        {
            _UTNotificationsManager.ScheduleNotification(seconds, title, text, id, userData, profile);
        }

        /// <summary>
        /// seconds is the first delay and secondsRepeating is the interval between later firings.
        /// </summary>
        public void ScheduleRepeatingNotification(string title, string text, int seconds, int secondsRepeating, int id,
                                                  Dictionary<string, string> userData = null, string profile = null)
        {
            _UTNotificationsManager.ScheduleNotificationRepeating(seconds, secondsRepeating, title, text, id, userData, profile);
        }

        public void CancelAllNotifications()
        {
            _UTNotificationsManager.CancelAllNotifications();
        }

        public void HideAllNotifications()
        {
            _UTNotificationsManager.HideAllNotifications();
        }

        public void CancelNotification(int id)
        {
            _UTNotificationsManager.CancelNotification(id);
        }

        public void HideNotification(int id)
        {
            _UTNotificationsManager.HideNotification(id);
        }

        /// <summary>
        /// Freeing every received ID lets local IDs be reused. Push IDs are above the allocator's
        /// maximum, so its range check ignores them. The event fires only when there are
        /// subscribers, and it fires even when the batch is empty.
        /// </summary>
        void NotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
        {
            List<NotificationInfo> parsedNotifications = new List<NotificationInfo>();

            foreach (ReceivedNotification n in receivedNotifications)
            {
                NotificationInfo ni = new NotificationInfo(n);
                FreeID(ni.id);

                parsedNotifications.Add(ni);
            }

            if (OnNotificationsReceived != null)
            {
                OnNotificationsReceived(parsedNotifications);
            }
        }

        void FreeID(int id)
        {
            _IDAllocator.FreeID(id);
        }
	}
}
