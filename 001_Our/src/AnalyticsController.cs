using UnityEngine;
using DeltaDNA;

namespace Our
{
	/// <summary>
	/// Central Analytics Controller that acts as the interface to the backend analytics SDK.
	/// The backend SDK is named "DeltaDNA".
	/// </summary>
	public partial class AnalyticsController : MonoBehaviour
	{
		private const string TAG = "AnalyticsController: ";
		
		private static AnalyticsController _Instance = null;

		[SerializeField]
		protected string _EnvironmentKey;

		[SerializeField]
		protected string _DevelopmentEnvironmentKey;

		[SerializeField]
		protected string _CollectURL;

		[SerializeField]
		protected string _EngageURL;

		[SerializeField]
		protected bool _DebugMode;

		[SerializeField]
		protected DeltaDNA.Logger.Level _LogLevel;

		[SerializeField]
		protected string _HashSecret;

		[SerializeField]
		protected bool _IsDevelopmentMode = true;

		public static AnalyticsController Get()
		{
			return _Instance;
		}

		void Awake ()
		{
			if (_Instance == null) 
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			} 
			else
			{
				Debug.Log("AnalyticsController: Object alredy exists in scene. Destroying duplicate: "+gameObject.name);

				DestroyImmediate(gameObject);
				return;
			}
			
			// Analytics only starts once user initialization has finished, so GameController must
			// already exist when this Awake runs.
			GameController.Get()._OnUserInitializationFinished += OnUserIsAuthenticated;
		}

		private void OnUserIsAuthenticated()
		{
			// Any other ShowResult value would fall through the switch and report nothing.
			if(Cloud.Get ().IsAuthenticated())
			{
				//If the authenticated account has already played, the analytics first-run state is cleared
				//and the account's user ID is stored, so the same account on another device is not counted as a first run.

				string id = Cloud.Get().AuthenticatedUser.UserID;

				MissionConfiguration missionData = null;

	            missionData = GameData.Get().MissionDatabaseHandler.FindMissionData("1.1"); 

				// A stored star result above zero for mission "1.1" is taken to mean the account
				// has played before.
				int result = GameSaveController.Get().GetInt(missionData.GetPlayerStarResultSaveKey(), 0);

				if(result > 0) //means account is played 
				{
					// These PlayerPrefs keys are written before Initialize, so they take effect
					// when StartSDK runs.
					PlayerPrefs.SetInt(DDNA.PF_KEY_FIRST_RUN, 0);
					PlayerPrefs.SetString(DDNA.PF_KEY_USER_ID, id);
				}

				Initialize(id);
			}
			else
			{
				Initialize(null);
			}
		}

		/// <summary>
		/// No events are recorded in the editor or with offline saves, because every Send method
		/// returns while the SDK is uninitialised.
		/// </summary>
		public void Initialize (string userID)
		{
			if(Application.isEditor || GameSaveController.Get().UseOfflineSave)//don't initialize for editor
	            return;
	        
			if (DDNA.Instance.IsInitialised)
			{
				Debug.LogWarning("AnalyticsController: DeltaDNA is initialized already.");
				return;
			}
			
			// Forces the live environment key and debug off regardless of inspector values, so
			// _DevelopmentEnvironmentKey is never chosen here.
			_IsDevelopmentMode = false;
			_DebugMode = false;
			DDNA.Instance.ClientVersion = Application.version;
			DDNA.Instance.Settings.DebugMode = _DebugMode;
			DDNA.Instance.SetLoggingLevel(_LogLevel);
			DDNA.Instance.HashSecret = _HashSecret;

			DDNA.Instance.StartSDK(!_IsDevelopmentMode ? _EnvironmentKey : _DevelopmentEnvironmentKey, _CollectURL, _EngageURL, userID);
		}

		public void Stop()
		{
			if (DDNA.Instance.IsInitialised)
			{
				DDNA.Instance.StopSDK();
			}
		}

		public void ForceUpload()
		{
			if (DDNA.Instance.IsInitialised)
				DDNA.Instance.Upload();
		}

		public void NewSession()
		{
			if (DDNA.Instance.IsInitialised)
				DDNA.Instance.NewSession();
		}

		//All of the d DNA accepted types for AddParam is [byte, short, int, long, float, double, bool, DateTime]
		//Everything els must be converted to string
		private void AddLevelAndXp(EventBuilder eb)
		{
			// Every event carries the player's current level and XP, read when the event is sent.
			eb.AddParam("userLevel", GameData.Get().PlayerDataHandler.Level);
			eb.AddParam("userXP", GameData.Get().PlayerDataHandler.Experience);
		}

		public void SendSimpleEvent(string eventName)
		{
			if (!DDNA.Instance.IsInitialised)
				return;

			EventBuilder eb = new EventBuilder();

			AddLevelAndXp(eb);

			DDNA.Instance.RecordEvent(eventName, eb);
		}

		public void SendSingleParameterEvent(string eventName, string param, object value)
		{
			if (!DDNA.Instance.IsInitialised)
				return;

			EventBuilder eb = new EventBuilder();

			AddLevelAndXp(eb);

			eb.AddParam(param, value);

			DDNA.Instance.RecordEvent(eventName, eb);
		}

		/// <summary>
		/// parameters and values must have the same length, with values at least as long, and no
		/// value may be null, since GetType is called on each one.
		/// </summary>
		public void SendMultiParameterEvent(string eventName, string[] parameters, object[] values)
		{
			if (!DDNA.Instance.IsInitialised)
				return;
		
			EventBuilder eb = new EventBuilder();

			AddLevelAndXp(eb);

			for(int i = 0; i < parameters.Length; i++)
			{
				// A boxed bool is unboxed so the bool overload of AddParam is used instead of the
				// object one.
				if(values[i].GetType() != typeof(bool))
					eb.AddParam(parameters[i], values[i]);
				else
					eb.AddParam(parameters[i], (bool)values[i]);
			}

			DDNA.Instance.RecordEvent(eventName, eb);
		}
	}
}
