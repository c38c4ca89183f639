// Stand-in for the UTNotifications plugin's Manager (local notifications of the device). Nothing reaches the OS: it
// keeps the notifications scheduled or posted, by id (a new one with the same id replaces the old), for the host and
// the tests to read through Scheduled; cancelling removes them. No notification is ever received.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		public class Notification
		{
			public int id;
			public string title;
			public string text;
			public int triggerInSeconds;
			public int repeatIntervalSeconds;
		}

		static Manager s_Instance;
		readonly List<Notification> m_Notifications = new List<Notification>();

		public static Manager Instance
		{
			get
			{
				if (s_Instance == null) s_Instance = new Manager();
				return s_Instance;
			}
		}

		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

		//! The notifications scheduled or posted and not cancelled, in the order they were given.
		public IList<Notification> Scheduled { get { return m_Notifications.AsReadOnly(); } }

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			return true;
		}

		public void PostLocalNotification(string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null)
		{
			Keep(id, title, text, 0, 0);
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null)
		{
			Keep(id, title, text, triggerInSeconds, 0);
		}

		public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, Dictionary<string, string> userData = null, string notificationProfile = null)
		{
			Keep(id, title, text, firstTriggerInSeconds, intervalSeconds);
		}

		public void CancelNotification(int id)
		{
			m_Notifications.RemoveAll(n => n.id == id);
		}

		public void CancelAllNotifications()
		{
			m_Notifications.Clear();
		}

		public void HideNotification(int id)
		{
		}

		public void HideAllNotifications()
		{
		}

		void Keep(int id, string title, string text, int triggerInSeconds, int repeatIntervalSeconds)
		{
			CancelNotification(id);
			m_Notifications.Add(new Notification { id = id, title = title, text = text, triggerInSeconds = triggerInSeconds, repeatIntervalSeconds = repeatIntervalSeconds });
			Debug.Log("UTNotifications stand-in: notification " + id + " \"" + title + ": " + text + "\" in " + triggerInSeconds + " s");
		}
	}
}
