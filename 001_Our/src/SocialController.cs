using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Holds the social platforms by type (Google Play Games, Facebook, Game Center, Android e-mail,
	/// debug) and relays what they report: initialised, logged in, log-in failed, profile loaded,
	/// logged out. A listener takes either the service type or the platform that raised the event.
	/// </summary>
	public class SocialController : MonoBehaviour
	{
		private const string TAG = "SocialController: ";
		private const string PlayerSaveKey = "SocialPlayer/";

		private static SocialController _Instance;

		#region Editor fields
		[Tooltip("User id that the debug platform signs in; when empty the debug login fails")]
		public string _DebugUserID = string.Empty;
		#endregion

		public ServiceEvent OnServiceInitialized = new ServiceEvent();
		public ServiceEvent OnServiceLoggedIn = new ServiceEvent();
		public ServiceEvent OnServiceLogInFailed = new ServiceEvent();
		public ServiceEvent OnServiceProfileDataLoaded = new ServiceEvent();
		public ServiceEvent OnServiceLoggedOut = new ServiceEvent();

		private FacebookController _Facebook;
		private GameCenterController _GameCenter;
		private DebugSocialController _Debug;

		// The last profile each service loaded.
		private Dictionary<SocialServiceType, SocialPlayer> _PlayerInfos = new Dictionary<SocialServiceType, SocialPlayer>();

		/// <summary>
		/// Returns null until an instance has run Awake.
		/// </summary>
		public static SocialController Get()
		{
			return _Instance;
		}

		#region MonoBehaviours
		private void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + name);
				DestroyImmediate(gameObject);
				return;
			}

			_Facebook = new FacebookController();
			_GameCenter = new GameCenterController();
			_Debug = new DebugSocialController();
		}
		#endregion

		#region Platforms
		public FacebookController GetFacebook()
		{
			return _Facebook;
		}

		/// <summary>
		/// Google Play Games is its own scene object; null when the scene has none.
		/// </summary>
		public GPGSController GetGPGS()
		{
			return GPGSController.Get();
		}

		public GameCenterController GetGameCenter()
		{
			return _GameCenter;
		}

		public ISocialPlatform GetDebug()
		{
			return _Debug;
		}

		/// <summary>
		/// The Android e-mail sign-in is its own scene object; null when the scene has none.
		/// </summary>
		public ISocialPlatform GetAndroidEmailAuth()
		{
			return AndroidEmailAuthController.Get();
		}

		/// <summary>
		/// Facebook can be used once its SDK has initialised.
		/// </summary>
		public bool IsFacebookAvailable()
		{
			return _Facebook != null && _Facebook.IsInitialized();
		}

		private ISocialPlatform GetPlatform(SocialServiceType type)
		{
			switch (type)
			{
				case SocialServiceType.GPGS: return GetGPGS();
				case SocialServiceType.Facebook: return _Facebook;
				case SocialServiceType.GameCenter: return _GameCenter;
				case SocialServiceType.Debug: return _Debug;
				case SocialServiceType.AndroidEmailAuth: return GetAndroidEmailAuth();
			}
			return null;
		}
		#endregion

		#region Player info
		public void SetPlayerInfo(SocialPlayer player, SocialServiceType type)
		{
			_PlayerInfos[type] = player;
		}

		/// <summary>
		/// Stores each loaded profile (with its friends) under its user id.
		/// </summary>
		public void Save()
		{
			foreach (SocialPlayer player in _PlayerInfos.Values)
			{
				PlayerPrefs.SetString(PlayerSaveKey + player.UserProfile.ID, SocialPlayer.SerializeToJSON(player));
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The profile stored for the user id, or null.
		/// </summary>
		public SocialPlayer Load(string userId)
		{
			string json = PlayerPrefs.GetString(PlayerSaveKey + userId, null);
			return string.IsNullOrEmpty(json) ? null : SocialPlayer.DeserializeFromJSON(json);
		}
		#endregion

		#region Events
		public void RaiseOnInitializeEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Initialized: " + type);
			OnServiceInitialized.Raise(type, GetPlatform(type));
		}

		public void RaiseOnInitializeEvent(ISocialPlatform platform)
		{
			RaiseOnInitializeEvent(platform.GetSocialServiceType());
		}

		public void RaiseOnLoggedInEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Logged in: " + type);
			OnServiceLoggedIn.Raise(type, GetPlatform(type));
		}

		public void RaiseOnLoggedInEvent(ISocialPlatform platform)
		{
			RaiseOnLoggedInEvent(platform.GetSocialServiceType());
		}

		public void RaiseOnLoginFailedEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Log-in failed: " + type);
			OnServiceLogInFailed.Raise(type, GetPlatform(type));
		}

		public void RaiseOnLoginFailedEvent(ISocialPlatform platform)
		{
			RaiseOnLoginFailedEvent(platform.GetSocialServiceType());
		}

		public void RaiseOnLoggedOutEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Logged out: " + type);
			_PlayerInfos.Remove(type);
			OnServiceLoggedOut.Raise(type, GetPlatform(type));
		}

		public void RaiseOnLoggedOutEvent(ISocialPlatform platform)
		{
			RaiseOnLoggedOutEvent(platform.GetSocialServiceType());
		}

		public void RaiseOnProfileDataLoadedEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Profile loaded: " + type);
			OnServiceProfileDataLoaded.Raise(type, GetPlatform(type));
		}

		public void RaiseOnProfileDataLoadedEvent(ISocialPlatform platform)
		{
			RaiseOnProfileDataLoadedEvent(platform.GetSocialServiceType());
		}

		/// <summary>
		/// Without a profile the player is not signed in, so listeners hear a failed log-in.
		/// </summary>
		public void RaiseOnProfileDataLoadingFailedEvent(SocialServiceType type)
		{
			Debug.Log(TAG + "Profile loading failed: " + type);
			OnServiceLogInFailed.Raise(type, GetPlatform(type));
		}

		/// <summary>
		/// One social event. Handlers taking the service type are added through this class, those
		/// taking the platform through its base, so a handler that fits both (a lambda) takes the type.
		/// </summary>
		public class ServiceEvent : PlatformServiceEvent
		{
			private Action<SocialServiceType> _TypeHandlers;

			public static ServiceEvent operator +(ServiceEvent serviceEvent, Action<SocialServiceType> handler)
			{
				serviceEvent._TypeHandlers += handler;
				return serviceEvent;
			}

			public static ServiceEvent operator -(ServiceEvent serviceEvent, Action<SocialServiceType> handler)
			{
				serviceEvent._TypeHandlers -= handler;
				return serviceEvent;
			}

			internal void Raise(SocialServiceType type, ISocialPlatform platform)
			{
				if (_TypeHandlers != null)
				{
					_TypeHandlers(type);
				}
				if (_PlatformHandlers != null && platform != null)
				{
					_PlatformHandlers(platform);
				}
			}
		}

		public class PlatformServiceEvent
		{
			protected Action<ISocialPlatform> _PlatformHandlers;

			public static ServiceEvent operator +(PlatformServiceEvent serviceEvent, Action<ISocialPlatform> handler)
			{
				serviceEvent._PlatformHandlers += handler;
				return (ServiceEvent)serviceEvent;
			}

			public static ServiceEvent operator -(PlatformServiceEvent serviceEvent, Action<ISocialPlatform> handler)
			{
				serviceEvent._PlatformHandlers -= handler;
				return (ServiceEvent)serviceEvent;
			}
		}
		#endregion
	}
}
