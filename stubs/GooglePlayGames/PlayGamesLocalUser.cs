// Stand-in for the Google Play Games plugin's PlayGamesLocalUser: the signed-in player (the debug user given to
// PlayGamesPlatform.SetDebugUser); it has no friends.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string userName { get; private set; }
		public string id { get; private set; }
		public Texture2D image { get { return null; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }

		public void LoadFriends(Action<bool> callback)
		{
			if (callback != null) callback(authenticated);
		}

		internal void SignIn(string userId, string name)
		{
			id = userId;
			userName = name ?? string.Empty;
			authenticated = true;
		}

		internal void SignOut()
		{
			id = null;
			userName = null;
			authenticated = false;
		}
	}
}
