// Stand-in for the UTNotifications plugin's ReceivedNotification (a notification the device delivered to the app).
// The Manager stand-in never receives one; the type only carries the fields the game reads.
namespace UTNotifications
{
	public class ReceivedNotification
	{
		public readonly string title;
		public readonly string text;
		public readonly int id;
	}
}
