// Stand-in for the Google Play Games plugin's GooglePlayGames.OurUtils.Logger: the switch of the plugin's debug log.
namespace GooglePlayGames.OurUtils
{
	public class Logger
	{
		public static bool DebugLogEnabled { get; set; }
	}
}
