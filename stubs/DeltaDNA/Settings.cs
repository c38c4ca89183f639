// Stand-in for the DeltaDNA SDK's Settings (held by DDNA.Instance); only the debug flag the game sets.
namespace DeltaDNA
{
	public class Settings
	{
		public bool DebugMode { get; set; }
	}
}
