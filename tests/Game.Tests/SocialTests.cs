using System.Reflection;
using GooglePlayGames;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Social sign-in and accounts: the platforms behind SocialController over the SDK stand-ins (the stored login type; the
	/// social stage of the cloud start is checked in CloudGameTests), Facebook connected and disconnected on the settings' account page, and the
	/// commander's rename through the name screen's bad-word check (its prefab's word list).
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
			new GameObject("SocialController", typeof(SocialController));
			FB.SetDebugUser("fb-3", "token-3");
			GameObject settings = new GameObject("SettingsScreen", typeof(RectTransform));
			settings.SetActive(false);
			foreach (System.Type page in new[] { typeof(SettingsScreenPageMain), typeof(SettingsScreenPageAccount) })
			{
				GameObject pageObject = new GameObject("settings_page", typeof(RectTransform));
				pageObject.transform.SetParent(settings.transform, false);
				pageObject.AddComponent(page);
			}
			settings.AddComponent<SettingsScreen>();
			settings.SetActive(true);
			Engine.Step();
			SettingsScreen.Get().OpenScreen();
			Engine.Step();
			Click("settings_page/accounts_button");

			Click("settings_page/connect_button");
			Assert.True(SettingsDebugAccount.Get().IsConnectedToFacebook);
			Assert.Equal("token-3", SocialController.Get().GetFacebook().AccessToken);
			Assert.NotNull(GameObject.Find("settings_page/disconnect_button"));

			Click("settings_page/disconnect_button");
			Assert.False(SettingsDebugAccount.Get().IsConnectedToFacebook);
			Assert.Null(SocialController.Get().GetFacebook().AccessToken);
			Assert.NotNull(GameObject.Find("settings_page/connect_button"));
		}

		[Fact]
		public void Rename_WithAListedWordIsRefused_ACleanOneIsSavedAfterItsCostIsPaid()
		{
			PlayerPrefs.SetString("PlayerData/HardCurrency", "80");
			foreach (System.Type type in new[] { typeof(App), typeof(ActionScheduler), typeof(TCSoundManager), typeof(Cloud), typeof(GameSaveController),
				typeof(PlayerDataController), typeof(GameController), typeof(ResourceLoader), typeof(GamePurchaseManager) })
				new GameObject(type.Name, type);
			Transform root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform;
			new GameObject("OperationWaitingScreen", typeof(RectTransform), typeof(OperationWaitingScreen)).transform.SetParent(root, false);
			GameObject loader = new GameObject("ScreenLoader", typeof(RectTransform));
			loader.SetActive(false);
			loader.AddComponent<ScreenLoader>();
			SetField(loader.GetComponent<ScreenLoader>(), "_ScreenReferences", Resources.Load<ScreenReferences>("ScreenReferences"));
			System.Type parentType = typeof(ScreenParentManager).GetNestedType("ScreenParent", BindingFlags.NonPublic);
			object parent = System.Activator.CreateInstance(parentType);
			parentType.GetField("_Name").SetValue(parent, "");
			parentType.GetField("_Parent").SetValue(parent, root);
			((System.Collections.IList)typeof(ScreenParentManager).GetField("_ScreenParents", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader.GetComponent<ScreenParentManager>())).Add(parent);
			loader.SetActive(true);
			Engine.Step();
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

		private static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		private static void Click(string path)
		{
			GameObject target = GameObject.Find(path);
			Assert.True(target != null, "no active object " + path);
			Engine.Click(target);
			Engine.Step();
		}
	}
}
