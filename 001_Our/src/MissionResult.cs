namespace Our
{
	/// <summary>
	/// How a mission or a defense evaluation ended, as the gameplay event loggers report it (sent
	/// as its number). No caller names a value.
	/// </summary>
	public enum MissionResult
	{
	}
}
