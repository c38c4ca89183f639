// Stand-in for the Google Play Games plugin's PlayGamesPlatform (sign-in, friends, achievements). No Play services:
// Authenticate signs in only the debug user that a test or the host gives with SetDebugUser (none: the sign-in
// fails); achievement reports succeed while signed in, and the achievements UI is only printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform _Instance;

		private readonly PlayGamesLocalUser _LocalUser = new PlayGamesLocalUser();
		private string _DebugUserId;
		private string _DebugUserName;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_Instance == null) _Instance = new PlayGamesPlatform();
				return _Instance;
			}
		}

		public static bool DebugLogEnabled { get; set; }

		public PlayGamesLocalUser localUser
		{
			get { return _LocalUser; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (_DebugUserId != null) _LocalUser.SignIn(_DebugUserId, _DebugUserName);
			if (callback != null) callback(IsAuthenticated());
		}

		public bool IsAuthenticated()
		{
			return _LocalUser.authenticated;
		}

		public void SignOut()
		{
			_LocalUser.SignOut();
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: achievement " + achievementID + " progress " + progress);
			if (callback != null) callback(IsAuthenticated());
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGamesPlatform: achievements UI");
		}

		/// <summary>The stand-in's control: the account the next Authenticate signs in (null: none). Signs out.</summary>
		public static void SetDebugUser(string userId, string userName)
		{
			Instance._DebugUserId = userId;
			Instance._DebugUserName = userName;
			Instance.SignOut();
		}
	}
}
