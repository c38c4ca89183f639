using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The notifications the game sends, one for each type, and their sending through the
	/// NotificationsManager.
	/// </summary>
	[Serializable]
	public class NotificationCollection
	{
		private const string TAG = "NotificationCollection: ";

		[SerializeField]
		private List<NotificationInfo> _Notifications = new List<NotificationInfo>()
		{
			new NotificationInfo(NotificationType.BuildingUpgradeOrConstructionCompleted, 1, "NOTIFICATION_TITLE", "NOTIFICATION_BUILDING_UPGRADE_COMPLETED"),
			new NotificationInfo(NotificationType.AllSoldiersHealed, 2, "NOTIFICATION_TITLE", "NOTIFICATION_ALL_SOLDIERS_HEALED"),
			new NotificationInfo(NotificationType.AllCoverConstructionsFinished, 3, "NOTIFICATION_TITLE", "NOTIFICATION_ALL_COVERS_FINISHED"),
			new NotificationInfo(NotificationType.ScrapYardMissionCompleted, 4, "NOTIFICATION_TITLE", "NOTIFICATION_SCRAPYARD_MISSION_COMPLETED"),
			new NotificationInfo(NotificationType.ScrapYardResourceIsFull, 5, "NOTIFICATION_TITLE", "NOTIFICATION_SCRAPYARD_RESOURCE_FULL"),
		};


		//! the first notification of the type; null (and an error) when the collection has none.
		public NotificationInfo GetNotification(NotificationType type)
		{
			NotificationInfo notification = _Notifications.Find(n => n.Type == type);

			if (notification == null)
			{
				Debug.LogError(TAG + "No notification of type " + type);
			}

			return notification;
		}


		//! schedules the notification in its seconds, or posts it at once when it is not scheduled.
		public void Send(NotificationInfo notification)
		{
			if (notification.scheduled)
			{
				NotificationsManager.Get().ScheduleNotification(notification.Title, notification.Text, notification.seconds, notification.id);
			}
			else
			{
				NotificationsManager.Get().SendLocalNotification(notification.Title, notification.Text, notification.id);
			}
		}
	}
}
