using System.Collections.Generic;
using Crosstales.BadWord;
using GooglePlayGames;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Social sign-in and accounts: the platforms behind SocialController over the SDK stand-ins, the stored login
	/// type, Facebook connected and disconnected, and the bad-word check of player names.
	/// </summary>
	public class SocialTests
	{
		public SocialTests()
		{
			Engine.Reset();
			PlayGamesPlatform.SetDebugUser(null, null);
			FB.SetDebugUser(null, null);
		}

		[Fact]
		public void StoredLoginType_IsSignedInAgainWithoutTheSelector()
		{
			new GameObject("SocialController", typeof(SocialController));
			SocialController.Get()._DebugUserID = "debug-1";
			new GameObject("GPGSController", typeof(GPGSController));
			PlayGamesPlatform.SetDebugUser("gpgs-7", "Ann Lee");
			// This platform's default is the debug platform; the stored type says Google Play Games.
			PlayerPrefs.SetInt(SocialPlatformResolver._LastLoginTypeSaveString, (int)SocialServiceType.GPGS);

			SocialPlayer signedIn = null;
			new SocialUserProfileResolver(player => signedIn = player).Resolve();

			Assert.Equal("gpgs-7", signedIn.UserProfile.ID);
			Assert.Equal(SocialServiceType.GPGS, signedIn.UserProfile.Service);
			Assert.Equal("Ann", signedIn.UserProfile.FirstName);
			Assert.Equal((int)SocialServiceType.GPGS, PlayerPrefs.GetInt(SocialPlatformResolver._LastLoginTypeSaveString));
		}

		[Fact]
		public void Facebook_ConnectsAndDisconnectsThroughTheSdk()
		{
			new GameObject("SocialController", typeof(SocialController));
			SocialController social = SocialController.Get();
			FB.SetDebugUser("fb-3", "token-3");
			var heard = new List<string>();
			social.OnServiceLoggedIn += type => heard.Add("in " + type);
			social.OnServiceLoggedOut += type => heard.Add("out " + type);

			Assert.False(social.IsFacebookAvailable());
			social.GetFacebook().Initialize();
			Assert.True(social.IsFacebookAvailable());

			social.GetFacebook().Login();
			Assert.Equal("token-3", social.GetFacebook().AccessToken);
			social.GetFacebook().Logout();

			Assert.Equal(new[] { "in Facebook", "out Facebook" }, heard);
			Assert.Null(social.GetFacebook().AccessToken);
		}

		[Fact]
		public void ProfanityCheck_RefusesAListedWord()
		{
			GameObject checker = new GameObject("ProfanityCheck");
			BadWordProvider provider = checker.AddComponent<BadWordProvider>();
			provider.Words.Add("darn");
			checker.SetActive(false);
			CrosstalesProfanityCheck check = checker.AddComponent<CrosstalesProfanityCheck>();
			check._BadWordProviderLTR = new List<BadWordProvider> { provider };
			check._BadWordProviderRTL = new List<BadWordProvider>();
			checker.SetActive(true);
			Engine.Step();

			Assert.False(check.IsStringValid("Major DARN"));
			Assert.True(check.IsStringValid("Major Darnell"));
			Assert.False(check.IsStringValid(""));
		}
	}
}
