using System;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Sign-in identity is just an e-mail account picked on the device; the first pick is
	/// remembered by the plugin and reused on later logins.
	/// </summary>
	public class AndroidEmailAuthController : MonoBehaviour, ISocialPlatform
	{
		private const string TAG = "AndroidEmailAuthController: ";
		private static AndroidEmailAuthController _Instance;

		private SocialPlayer _PlayerInfo;
		private bool _LoggedIn;

		/// <summary>
		/// Returns null until an instance has run Awake.
		/// </summary>
		public static AndroidEmailAuthController Get()
		{
			return _Instance;
		}

		public SocialPlayer PlayerInfo
		{
			get { return _PlayerInfo; }
		}

		public bool IsAvailableOnThisPlatform
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		#region MonoBehaviours
		/// <summary>
		/// The first instance wins and survives scene loads; any later copy destroys its whole
		/// GameObject at once, before _PlayerInfo is created.
		/// </summary>
		private void Awake()
		{
			// Initialize instance :
			if (_Instance == null)
			{
				// Set static instance :
				_Instance = this;
				
				// Keep instance alive across scene changes :
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + name);
				
				//Destroy the new instance of this object :
				DestroyImmediate(gameObject);
				// Returning here matters: the duplicate must not touch shared state after being
				// destroyed.
				return;
			}

			_PlayerInfo = new SocialPlayer();
		}
		#endregion

		#region ISocialPlatform implementation
		public void Initialize()
		{
			SocialController.Get().RaiseOnInitializeEvent(this);
		}

		public bool IsInitialized()
		{
			// Always true, since there is no asynchronous setup to wait for.
			return true;
		}

		/// <summary>
		/// Raises no event at all when the plugin or selection screen is missing, so callers
		/// waiting for a login result get neither success nor failure.
		/// </summary>
		public void Login()
		{
			// This is Android platform and Email-Android plugin exists on this platform
			if (AndroidEmailAuthPlugin.Get() != null
			    && AndroidEmailSelectionScreen.Get() != null)
			{
				// First get the quick-login email so if the user has been already selected one, we won't show the selection
				// again. This way we raise only one Login event, either LoggedInEvent or FailedEvent.
				string lastLoginEmail = AndroidEmailAuthPlugin.Get().GetLastUsedAuthEmail();
				
				// A stored e-mail logs in straight away without showing the selection screen, so
				// exactly one login event is raised per call.
				if (lastLoginEmail != null)
				{
					_PlayerInfo.UserProfile = new SocialProfile(lastLoginEmail, SocialServiceType.AndroidEmailAuth);
					_LoggedIn = true;
					
					SocialController.Get().RaiseOnLoggedInEvent(this);
				}
				else
				{
					// Show email selection screen
					// After done, will raise Logged-in event
					AndroidEmailSelectionScreen.Get().OpenScreen(OnAndroidEmailAuthFinished);
				}
			}
		}

		private void OnAndroidEmailAuthFinished(string selectedEmail)
		{
			// If selected email is empty, login has failed.
			if (selectedEmail.IsEmptyOrNull())
			{
				SocialController.Get().RaiseOnLoginFailedEvent(this);
				return;
			}
			
			_PlayerInfo.UserProfile = new SocialProfile(selectedEmail, SocialServiceType.AndroidEmailAuth);
			_LoggedIn = true;

			SocialController.Get().RaiseOnLoggedInEvent(this);
		}
		
		public bool IsLoggedIn()
		{
			return _LoggedIn;
		}
		
		public void Logout()
		{
			// The profile is replaced with a null e-mail rather than cleared, so PlayerInfo stays
			// non-null after logout.
			_PlayerInfo.UserProfile = new SocialProfile((string)null, SocialServiceType.AndroidEmailAuth);
			_LoggedIn = false;
			
			SocialController.Get().RaiseOnLoggedOutEvent(this);
		}

		public void LoadUserProfile()
		{
			SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.AndroidEmailAuth);
			SocialController.Get().RaiseOnProfileDataLoadedEvent(this);
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.AndroidEmailAuth;
		}
		#endregion
	}
}
