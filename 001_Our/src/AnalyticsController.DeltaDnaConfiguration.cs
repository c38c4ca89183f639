using System;

namespace Our
{
	public partial class AnalyticsController
	{
		/// <summary>
		/// The DeltaDNA part of the platform configuration (TCPlatformConfiguration). The controller
		/// keeps its DeltaDNA keys in its own serialized fields, so nothing is read from here.
		/// </summary>
		[Serializable]
		public struct DeltaDnaConfiguration
		{
		}
	}
}
