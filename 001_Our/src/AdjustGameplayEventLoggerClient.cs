namespace Our
{
	/// <summary>
	/// The gameplay event logger's client for Adjust (attribution). It sends none of the gameplay
	/// events (every Send stays the base's empty default); PlatformConfigurationController switches
	/// its logging on or off with the Adjust configuration.
	/// </summary>
	public class AdjustGameplayEventLoggerClient : GameplayEventLoggerClient
	{
		private const string TAG = "AdjustGameplayEventLoggerClient: ";
	}
}
