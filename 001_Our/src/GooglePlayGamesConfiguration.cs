using System;

namespace Our
{
	/// <summary>
	/// The Google Play Games part of the platform configuration (TCPlatformConfiguration). The
	/// Play Games sign-in reads no setting from here.
	/// </summary>
	[Serializable]
	public class GooglePlayGamesConfiguration
	{
		private const string TAG = "GooglePlayGamesConfiguration: ";
	}
}
