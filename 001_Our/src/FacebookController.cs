/*
 * Wraps the FB SDK calls behind the social-platform interface and reports each outcome through a
 * SocialController event tagged Facebook, not through return values. Initialize, Login, Logout and
 * LoadUserProfile all end by raising such an event, so callers wait for events instead of checking
 * results.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Facebook sign-in over the Facebook SDK (FB). Its access token goes with the Facebook log-in
	/// to the cloud.
	/// </summary>
	public class FacebookController : ISocialPlatform
	{
		private const string TAG = "FacebookController: ";

		private const string ReadPermissions = "public_profile";

		private SocialPlayer _PlayerInfo = new SocialPlayer();

		public SocialPlayer PlayerInfo
		{
			get { return _PlayerInfo; }
		}

		public string AccessToken
		{
			get { return FB.AccessToken; }
		}

		public void Initialize()
		{
			// When the SDK is already initialised, FB.Init is skipped, and OnInitComplete is
			// called directly so the initialise event is still raised.
			if (FB.IsInitialized)
			{
				OnInitComplete();
				return;
			}
			FB.Init(OnInitComplete);
		}

		private void OnInitComplete()
		{
			SocialController.Get().RaiseOnInitializeEvent(SocialServiceType.Facebook);
		}

		public bool IsInitialized()
		{
			return FB.IsInitialized;
		}

		public void Login()
		{
			FB.Login(ReadPermissions, OnLoginResult);
		}

		private void OnLoginResult(FBResult result)
		{
			// Success is judged by FB.IsLoggedIn after the callback; the result is read only for
			// its error text in the log.
			if (FB.IsLoggedIn)
			{
				SocialController.Get().RaiseOnLoggedInEvent(SocialServiceType.Facebook);
			}
			else
			{
				Debug.Log(TAG + "Log-in failed: " + result.Error);
				SocialController.Get().RaiseOnLoginFailedEvent(SocialServiceType.Facebook);
			}
		}

		public void Logout()
		{
			FB.Logout();
			SocialController.Get().RaiseOnLoggedOutEvent(SocialServiceType.Facebook);
		}

		public void LoadUserProfile()
		{
			if (!FB.IsLoggedIn)
			{
				SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(SocialServiceType.Facebook);
				return;
			}

			// The profile is rebuilt from FB.UserId on each call and handed to SocialController
			// before the loaded event, so that event's listeners can already read it.
			_PlayerInfo.UserProfile = new SocialProfile(FB.UserId, SocialServiceType.Facebook);
			SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.Facebook);
			SocialController.Get().RaiseOnProfileDataLoadedEvent(SocialServiceType.Facebook);
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.Facebook;
		}
	}
}
