// Stand-in for the DeltaDNA analytics SDK's DDNA singleton. No network: StartSDK only marks it started; while started,
// each recorded event is kept (name and parameters) in RecordedEvents and printed to the log, for the host and the
// tests to read. Stopping it keeps what was recorded.
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	public class DDNA
	{
		public const string PF_KEY_USER_ID = "DDSDK_USER_ID";
		public const string PF_KEY_FIRST_RUN = "DDSDK_FIRST_RUN";

		public class RecordedEvent
		{
			public string Name;
			public Dictionary<string, object> Parameters;
		}

		static DDNA s_Instance;
		readonly List<RecordedEvent> m_Events = new List<RecordedEvent>();

		public static DDNA Instance
		{
			get
			{
				if (s_Instance == null) s_Instance = new DDNA();
				return s_Instance;
			}
		}

		public bool IsInitialised { get; private set; }
		public string ClientVersion { get; set; }
		public string HashSecret { get; set; }
		public string UserID { get; private set; }
		public Settings Settings { get; } = new Settings();
		public IList<RecordedEvent> RecordedEvents { get { return m_Events.AsReadOnly(); } }

		public void SetLoggingLevel(Logger.Level level)
		{
		}

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			UserID = userID;
			IsInitialised = true;
		}

		public void StopSDK()
		{
			IsInitialised = false;
		}

		public void NewSession()
		{
		}

		public void Upload()
		{
		}

		public void RecordEvent(string eventName, EventBuilder eventParams)
		{
			if (!IsInitialised) return;
			var recorded = new RecordedEvent { Name = eventName, Parameters = new Dictionary<string, object>(eventParams.Parameters) };
			m_Events.Add(recorded);
			var text = new List<string>();
			foreach (var p in recorded.Parameters) text.Add(p.Key + "=" + p.Value);
			Debug.Log("DDNA stand-in: event " + eventName + " {" + string.Join(", ", text) + "}");
		}
	}
}
