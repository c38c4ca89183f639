using GooglePlayGames;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// Social sign-in and accounts: the platforms behind SocialController over the SDK stand-ins (the stored login type; the
	/// social stage of the cloud start is checked in CloudGameTests), Facebook connected and disconnected on the account page
	/// of the base's settings, and the commander's rename through the name screen's bad-word check (its prefab's word list).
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
		public void AccountPage_ConnectsAndDisconnectsFacebook()
		{
			// Scene 1 gives the Facebook stand-in its debug user ("debug-fb-player", token "debug-fb-token").
			TestUtil.StartBase();
			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_settings_screen_button");
			Click("settings_page/accounts_button");

			Click("settings_page/connect_button");
			Assert.True(SettingsDebugAccount.Get().IsConnectedToFacebook);
			Assert.Equal("debug-fb-token", SocialController.Get().GetFacebook().AccessToken);
			Assert.NotNull(GameObject.Find("settings_page/disconnect_button"));

			Click("settings_page/disconnect_button");
			Assert.False(SettingsDebugAccount.Get().IsConnectedToFacebook);
			Assert.Null(SocialController.Get().GetFacebook().AccessToken);
			Assert.NotNull(GameObject.Find("settings_page/connect_button"));
		}

		[Fact]
		public void Rename_WithAListedWordIsRefused_ACleanOneIsSavedAfterItsCostIsPaid()
		{
			TestUtil.StartBase(("PlayerData/HardCurrency", 80));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			CommanderScreen.Get().OpenScreenAsync();
			Assert.True(Engine.RunUntil(() => CommanderScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));

			Engine.Click(NewRequiredComponentsWithID.GetRegisteredComponent<Button>(CommanderScreen.Get().GetLoaded(), "rename_button").gameObject);
			Assert.True(Engine.RunUntil(() => WriteYourNameScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));
			Assert.Equal(80 - player.GetUserNameChangeCost(), player.HardCurrency);
			WriteYourNameScreen screen = WriteYourNameScreen.Get().GetLoaded();
			Engine.Step();

			NewRequiredComponentsWithID.GetRegisteredComponent<InputField>(screen, "input_field").text = "Major Bullshit";
			Engine.Click(NewRequiredComponentsWithID.GetRegisteredComponent<Button>(screen, "ok_button").gameObject);
			Assert.True(NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(screen, "invalid_name_warning").gameObject.activeSelf);
			Assert.NotEqual("Major Bullshit", player.GetUserName());

			NewRequiredComponentsWithID.GetRegisteredComponent<InputField>(screen, "input_field").text = "Major Payne";
			Engine.Click(NewRequiredComponentsWithID.GetRegisteredComponent<Button>(screen, "ok_button").gameObject);
			Assert.Equal("Major Payne", player.GetUserName());
			Assert.False(WriteYourNameScreen.Get().IsLoadedAndOpenedOrOpening());
		}
	}
}
