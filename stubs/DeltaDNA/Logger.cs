// Stand-in for the DeltaDNA SDK's Logger: only its logging levels, which the game passes to DDNA.SetLoggingLevel.
namespace DeltaDNA
{
	public class Logger
	{
		public enum Level
		{
			DEBUG,
			INFO,
			WARNING,
			ERROR,
		}
	}
}
