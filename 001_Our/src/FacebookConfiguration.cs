using System;

namespace Our
{
	/// <summary>
	/// The Facebook part of the platform configuration (TCPlatformConfiguration). The Facebook
	/// sign-in reads no setting from here.
	/// </summary>
	[Serializable]
	public class FacebookConfiguration
	{
		private const string TAG = "FacebookConfiguration: ";
	}
}
