/*
 * Implements ISocialPlatform with no online service, answering every call by raising
 * SocialController events synchronously. Login reads the debug user id from SocialController and
 * succeeds only when it is set. LoadUserProfile then builds a profile from that id and passes the
 * player info to SocialController, so it must come after a successful Login.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The debug social platform: it signs in the user id set on SocialController (_DebugUserID)
	/// and fails the log-in when none is set.
	/// </summary>
	public class DebugSocialController : ISocialPlatform
	{
		private const string TAG = "DebugSocialController: ";

		private SocialPlayer _PlayerInfo = new SocialPlayer();
		private string _LoggedInUserID;

		public SocialPlayer PlayerInfo
		{
			get { return _PlayerInfo; }
		}

		public void Initialize()
		{
			SocialController.Get().RaiseOnInitializeEvent(SocialServiceType.Debug);
		}

		public void Login()
		{
			string userId = SocialController.Get()._DebugUserID;
			if (string.IsNullOrEmpty(userId))
			{
				Debug.Log(TAG + "No debug user set, log-in fails");
				SocialController.Get().RaiseOnLoginFailedEvent(SocialServiceType.Debug);
				return;
			}

			_LoggedInUserID = userId;
			SocialController.Get().RaiseOnLoggedInEvent(SocialServiceType.Debug);
		}

		public void LoadUserProfile()
		{
			// Null until a Login succeeds; a failed Login does not clear an id from an earlier
			// success.
			if (_LoggedInUserID == null)
			{
				SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(SocialServiceType.Debug);
				return;
			}

			// The same _PlayerInfo object is reused, and each load replaces only its profile.
			_PlayerInfo.UserProfile = new SocialProfile(_LoggedInUserID, SocialServiceType.Debug);
			SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.Debug);
			SocialController.Get().RaiseOnProfileDataLoadedEvent(SocialServiceType.Debug);
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.Debug;
		}
	}
}
