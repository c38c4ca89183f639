using System;
using UnityEngine;
using com.adjust.sdk;

namespace Our
{
	/// <summary>
	/// The Adjust part of the platform configuration (TCPlatformConfiguration): the app token that
	/// the Adjust object is started with.
	/// </summary>
	[Serializable]
	public class AdjustConfiguration
	{
		private const string TAG = "AdjustConfiguration: ";

		[SerializeField]
		private string _AppToken = string.Empty;


		/// <summary>
		/// Gives the Adjust object its app token. Without a token or an Adjust object, Adjust stays
		/// off and so does the logging of its event client.
		/// </summary>
		public void Initialize(Adjust adjust, AdjustGameplayEventLoggerClient eventLogger)
		{
			bool enabled = adjust != null && !_AppToken.IsEmptyOrNull();

			if (enabled)
			{
				adjust.appToken = _AppToken;
			}
			else
			{
				Debug.Log(TAG + "No Adjust app token or object; Adjust is off.");
			}

			if (eventLogger != null)
			{
				eventLogger.SetClientLoggingEnabled(enabled);
			}
		}
	}
}
