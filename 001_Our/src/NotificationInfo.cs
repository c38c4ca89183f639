using System;
using UnityEngine;
using UTNotifications;

namespace Our
{
	/// <summary>
	/// One notification: its type, its fixed id, its title and text (localisation keys, or the
	/// texts of a received one), and when sent whether it is scheduled and in how many seconds.
	/// </summary>
	[Serializable]
	public class NotificationInfo
	{
		private const string TAG = "NotificationInfo: ";

		[SerializeField]
		private NotificationType _Type;

		//! scheduled notifications keep ids below NotificationsManager's local range, so a new one replaces the old.
		[SerializeField]
		private int _ID;

		[SerializeField]
		private LocalisedString _Title = new LocalisedString();

		[SerializeField]
		private LocalisedString _Text = new LocalisedString();

		//! the title and text in their final form; null: the localised _Title/_Text.
		private string _FinalTitle;
		private string _FinalText;

		public bool scheduled;
		public int seconds;


		public NotificationInfo(NotificationType type, int id, string titleKey, string textKey)
		{
			_Type = type;
			_ID = id;
			_Title = new LocalisedString(titleKey);
			_Text = new LocalisedString(textKey);
		}


		public NotificationInfo(ReceivedNotification notification)
		{
			_ID = notification.id;
			_FinalTitle = notification.title;
			_FinalText = notification.text;
		}


		public NotificationType Type
		{
			get { return _Type; }
		}

		public int id
		{
			get { return _ID; }
		}

		public string Title
		{
			get { return _FinalTitle ?? _Title; }
		}

		public string Text
		{
			get { return _FinalText ?? _Text; }
		}


		//! fills the text's placeholders, e.g. "{0} reached level {1}" with ("Barracks", 3).
		public void FormatText(params object[] args)
		{
			_FinalText = _Text.Format(args);
		}
	}
}
