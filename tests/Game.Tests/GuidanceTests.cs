using System;
using DalviVex;
using Gamajun.Web;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// What guides the player, as the host's scenes hold it (their Scene1.Guidance / BaseScene.Guidance parts): the server's
	/// critical messages on the splash (cloud start, against the server stand-in), the rate-us prompt, the commander's
	/// level-up reward screen and the info popups of the status bar and the soldier screens.
	/// </summary>
	public class GuidanceTests : SaveFolderTests
	{
		private CloudServer _Server;

		public override void Dispose()
		{
			base.Dispose();
			if (_Server != null)
				_Server.Stop();
		}

		#region Jobs

		[Fact]
		public void SplashHoldsEachCriticalServerMessageForItsTime_ThenGoesOnToTheBase()
		{
			_Server = new CloudServer();
			_Server.Start();
			// The messages are a game record of the server; a signed-in client stores it there.
			StartApp(_Server);
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
			GCRetCode? stored = null;
			QuanolixCloud.GetStorageModule().SetGameData("WebMessages",
				"[{\"_Message\":\"Servers down at noon\",\"_Critical\":true},{\"_Message\":\"New missions\",\"_Critical\":false}]", (code, message) => stored = code);
			Assert.True(WaitUntil(() => stored != null));
			Assert.Equal(GCRetCode.OK, stored);

			Engine.Reset(_SaveFolder);
			StartApp(_Server);

			Text messageText = null;
			Assert.True(WaitUntil(() => !string.IsNullOrEmpty((messageText = GameObject.Find("SplashSceneMessageScreen/message_text")?.GetComponent<Text>())?.text)));
			Assert.Equal("Servers down at noon", messageText.text);
			Assert.False(Assert.Single(WebMessages.Get().GetAllCriticalMessages()).IsNew);
			float shownAt = Time.time;
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
			Assert.InRange(Time.time - shownAt, 5f, 6f);
		}

		[Fact]
		public void RatePrompt_AskedAfterTheTriggerMission_LaterSnoozesIt()
		{
			StartBase();
			MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindMissionData("1.5");
			mission.SetPlayerStarResult(1);

			RateApplicationController.Get().OnMissionCompleted(mission);
			Assert.True(RateApplicationController.Get().ShouldDisplayRateMeScreen);

			RateUsPopupScreen.Get().OpenScreenAsync();
			Assert.True(Engine.RunUntil(() => RateUsPopupScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));
			Assert.False(RateApplicationController.Get().ShouldDisplayRateMeScreen);
			Engine.Click(RateUsPopupScreen.Get().GetLoaded().transform.Find("android_window/RateLaterAndroid").gameObject);

			Assert.False(RateUsPopupScreen.Get().IsLoadedAndOpenedOrOpening());
			// Not a phone: the test keys, where later is 2 (RateStatus.RateLater) and snoozes for 10 minutes.
			Assert.Equal(2, GameSaveController.Get().GetInt("RateMeStatusTest", 0));
			TimeSpan snooze = DateTime.Parse(GameSaveController.Get().GetString("RateMeLaterDateTimeTest", null)) - DateTime.UtcNow;
			Assert.InRange(snooze.TotalMinutes, 8.9, 10.1);
		}

		[Fact]
		public void LevelUpReward_PendingLevelOpensTheScreen_WhoseNextGrantsIt_ThenTheNextLevelFollows()
		{
			// 90 + 60 + 60 + 60 experience: commander level 3, rewarded up to level 1; level 2 gives 10 gems.
			StartBase(("Headquarters/BuildingLevel", 2), ("Rifleman/BuildingLevel", 2), ("Vault/BuildingLevel", 2), ("Workshop/BuildingLevel", 2));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;

			Assert.True(Engine.RunUntil(() => LevelUpRewardScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));
			LevelUpRewardScreen screen = LevelUpRewardScreen.Get().GetLoaded();
			Assert.Equal("2", Label(screen, "level_label"));
			Assert.Equal("10", Label(screen, "hc_reward_label"));

			Engine.Click(screen.transform.Find("animator/next_button").gameObject);
			Assert.True(screen.transform.Find("animator").GetComponent<Animator>().GetBool("StartAnimation"));
			// The level-up clip plays and sends its event, which hands out the reward.
			Engine.Step();

			Assert.Equal(hardCurrency + 10, player.HardCurrency);
			Assert.Equal(2, player.LastReceivedRewardsLevel);
			Assert.False(screen.IsOpenedOrOpening);
			// Once the gems have flown to the status bar, the reward of level 3 is shown.
			Assert.True(Engine.RunUntil(() => screen.IsOpenedOrOpening, 5f));
			Assert.Equal("3", Label(screen, "level_label"));
		}

		[Fact]
		public void InfoButtonOfTheCoins_OpensTheCurrencyPopupAtTheButton_WithTheStorageValues()
		{
			StartBase();
			Transform uiRoot = GameObject.Find("UIRoot").transform;
			Transform button = uiRoot.Find("PlayerStatusBarScreen/coins_info");
			button.Find("info_popup_target_transform").localPosition = new Vector3(120f, 40f, 0f);

			Engine.Click(button.Find("info_popup_button").gameObject);

			InfoPopup popup = uiRoot.Find("InfoPopupCurrency").GetComponent<InfoPopup>();
			Assert.True(popup.IsOpenedOrOpening);
			Assert.Equal(button.Find("info_popup_target_transform").position, popup.transform.Find("indicator_target").position);
			Transform data = popup.transform.Find("indicator_target/data_component");
			Assert.Equal("Coins", data.Find("header_label").GetComponent<Text>().text);
			SoftCurrency max = GameData.Get().PlayerDataHandler.MaxSoftCurrency;
			Assert.Equal(new IntegerValueUIFormatter().Format(max[SoftCurrencyType.Coins]), data.Find("storage_capacity_label").GetComponent<Text>().text);
		}

		[Fact]
		public void SoldierScreensPropertyAndSpecializationButtons_OpenTheirPopups()
		{
			StartBase(("Rifleman/BuildingLevel", 1));
			Click("MilitaryBaseBuildings/Rifleman");
			Click("UIRoot/MilitaryBaseBuildingActions/button_enter");

			Click("UIRoot/BuildingScreenRiffleman/soldier_properties/health_button");
			Click("UIRoot/BuildingScreenRiffleman/specialization_a_button");

			Assert.Equal("Health", GameObject.Find("UIRoot/InfoPopupSoldierProperty/indicator_target/data_component/header_label").GetComponent<Text>().text);
			Assert.Equal("Explosive Grenade", GameObject.Find("UIRoot/InfoPopupSoldierSpecialization/indicator_target/data_component/header_label").GetComponent<Text>().text);
		}

		#endregion

		#region Helpers

		private static string Label(Component screen, string id)
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<Text>(screen, id).text;
		}

		#endregion
	}
}
