/*
 * Drives the whole game against a local CloudServer: the constructor starts the server and resets
 * the engine, and a test may seed server state (minimum client version, rewards, boards, defence
 * reports, daily quests, a busy base). StartApp then boots scene 1, and the test polls with
 * WaitUntil for _GameStarted or for a scene to load. Tests that start twice call ResetEngine and
 * StartApp again against the same server, so whatever the first run wrote to the cloud is what the
 * second run reads. Dispose clears the shared test state and then stops the server.
 */
using System;
using System.Linq;
using DalviVex;
using Gamajun.Web;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// The game's cloud layer against the server stand-in on 127.0.0.1: the cloud start of the host's scene 1 (the sign-in
	/// stages of GameInitalizationHandler) and what goes over the cloud afterwards: the save, rewards, the leaderboard, war reports,
	/// daily quests.
	/// </summary>
	public class CloudGameTests : IDisposable
	{
		//! The first user a fresh server creates: scene 1's Play Games user.
		private const uint ServerUser = 1;

		/// <summary>
		/// xUnit builds a new instance of the class for every test, so each test gets its own
		/// server and seeded data never crosses from one test to another.
		/// </summary>
		private readonly CloudServer _Server = new CloudServer();
		/// <summary>
		/// Raised by the handler StartApp attaches to _OnUserInitializationFinished, and cleared by
		/// ResetEngine so that a second start in the same test is awaited afresh.
		/// </summary>
		private bool _GameStarted;

		public CloudGameTests()
		{
			_Server.Start();
			// Every test begins from a freshly reset engine with _GameStarted false.
			ResetEngine();
		}

		public void Dispose()
		{
			// Shared test state is cleared first, then the server is stopped.
			TestUtil.Reset();
			_Server.Stop();
		}

		#region Jobs
		[Fact]
		public void CloudStart_RunsTheStagesAndStartsTheGameSignedInWithoutASave()
		{
			StartApp();

			// The flag is raised when user initialization finishes, and the base scene is awaited
			// on its own at the end of the test.
			Assert.True(WaitUntil(() => _GameStarted));
			Assert.True(Cloud.Get().IsAuthenticated());
			// A fresh server gives id 1 to the first user it creates, and that user is the account
			// scene 1 signs in with.
			Assert.Equal(ServerUser.ToString(), Cloud.Get().AuthenticatedUser.UserID);
			// The social stage signed in through Google Play Games, as on Android, and loaded its profile.
			SocialProfile profile = SocialController.Get().GetGPGS().PlayerInfo.UserProfile;
			Assert.Equal(Host.Scene1.PlayGamesUserID, profile.ID);
			Assert.Equal(SocialServiceType.GPGS, profile.Service);
			Assert.True(GameData.Get().DataInitialized);
			// A fresh server holds no save, so this key is still absent after the load.
			Assert.False(GameSaveController.Get().HasKey("PlayerData/HardCurrency"));
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
		}

		[Fact]
		public void CloudStart_RefusedClientVersionEndsInTheVersionDialog()
		{
			// With this minimum set, the server refuses the client's version, so the start has to
			// stop at the dialog and never raise _GameStarted.
			_Server.SetMinimumClientVersion(new Version(1, 0, 0, 0));
			StartApp();

			Assert.True(WaitUntil(() => DialogManager.Instance.OpenDialogText != null));
			// StartsWith is used because the dialog text goes on past the localized title.
			Assert.StartsWith(Localisation.Get().GetString("CLIENT_VERSION_NOT_SUPPORTED_TITLE", "108"), DialogManager.Instance.OpenDialogText);
			Assert.False(_GameStarted);

			// Answering yes in the version dialog quits the application.
			DialogManager.Instance.Answer(true);
			Assert.True(Application.IsQuitting);
		}

		[Fact]
		public void CloudSave_WrittenIsReadBackAtTheNextStart()
		{
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			// Cloud writing is switched on before the value is set, and SerializeToCloudStorage
			// reports its result through the callback.
			GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
			GameSaveController.Get().SetInt("PlayerData/HardCurrency", 77);
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written != null));
			Assert.Equal(GCRetCode.OK, written);

			// The engine is reset but the server is not, so on the second start the value 77 can
			// only come from the cloud save read at sign-in.
			ResetEngine();
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			Assert.Equal(77, GameSaveController.Get().GetInt("PlayerData/HardCurrency", 0));
		}

		[Fact]
		public void CloudReward_ClaimedIsKeptWhenTheServerAgrees()
		{
			// The server holds this reward for user 1, so the claim sent after the local payout is
			// accepted.
			_Server.AddReward(ServerUser, "SONY_FEATURE");
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;
			CloudRewardsController rewards = CloudRewardsController.Get();
			rewards.RegisterReward(new CloudRewardsController.UnclaimedReward { _UniqueId = "SONY_FEATURE", _HardCurrency = 5 });

			// The claim pays at once (+5) and only then asks the server. Once the server agrees,
			// the reward leaves the unclaimed list and the 5 gems stay.
			rewards.ClaimReward(rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature));
			Assert.Equal(hardCurrency + 5, player.HardCurrency);

			Assert.True(WaitUntil(() => rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature) == null));
			Assert.Equal(hardCurrency + 5, player.HardCurrency);
		}

		[Fact]
		public void Leaderboard_RefreshFillsTheEntriesFromTheServer()
		{
			_Server.AddBoard("GlobalVictoryPoints", "Victory points");
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			LeaderboardModule.Result scored = null;
			// The score of 500 is posted through the library directly, before the game-level
			// refresh reads the board back.
			QuanolixCloud.GetLeaderboardModule().AddScore("GlobalVictoryPoints", 500, result => scored = result);
			Assert.True(WaitUntil(() => scored != null));

			bool? refreshed = null;
			GameLeaderboards.Get().RefreshLeaderboard(GameLeaderboards.Board.GlobalVictoryPoints, success => refreshed = success);

			Assert.True(WaitUntil(() => refreshed != null));
			Assert.True(refreshed);
			// Only user 1 has scored, so the board holds a single entry: rank 1, score 500, and
			// marked as the signed-in player.
			Our.LeaderboardEntry entry = Assert.Single(GameLeaderboards.Get().GetEntries(GameLeaderboards.Board.GlobalVictoryPoints));
			Assert.Equal(ServerUser.ToString(), entry.UserID);
			Assert.Equal(1UL, entry.Rank);
			Assert.Equal(500UL, entry.Score);
			Assert.True(entry.IsMe);
		}

		[Fact]
		public void WarReportOfTheDefenseHistoryReachesTheMessageList()
		{
			// Seeds one defence report for user 1: enemy id 42, a successful defence, 10 coins and
			// 5 resources lost. The sign-in is what brings it into the message list.
			_Server.AddDefenseReport(ServerUser, "42", true, 10, 5);
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			WebMessageMPResult report = Assert.IsType<WebMessageMPResult>(Assert.Single(StandardWebMessagesController.Get().AllMessages));
			// The enemy's name is shown as "ID:" followed by the id the server holds.
			Assert.Equal("ID:42", report._EnemyName);
			Assert.True(report._SuccessfullDefense);
			Assert.Equal(10, report._LostResources._Coins);
			Assert.Equal(5, report._LostResources._Resources);
		}

		[Fact]
		public void DailyQuests_OfTheDayComeWithTheSignIn_AQuestFinishedInTheGamePaysItsRewardWhenClaimed()
		{
			// The server serves the game's own daily quests data with 5 passed as the final
			// reward, so the quests received at sign-in match what the game describes.
			_Server.SetDailyQuestsData(JObject.FromObject(GameData.Get().CloudDailyQuestsData), 5);
			StartApp();

			// In the base, the daily quests hold the quests of the sign-in.
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			UserDailyQuestsData quests = DailyQuests.Get().GetDailyQuestsData();
			Assert.NotNull(quests);
			Assert.Equal(5, quests._FinalRewardHC);
			// Single requires exactly one upgrade quest, and its id is kept so the quest can be
			// found again after the data changes.
			int upgradeQuest = quests._Quests.Single(q => q.GetQuestDescription()._Type == DailyQuestType.Upgrade)._ID;

			// The headquarters built (level 1): its gameplay event finishes the upgrade quest.
			GameData.Get().HeadquartersBuildingDataHandler.UpgradeBuilingLevel();
			Assert.True(WaitUntil(() => DailyQuests.Get().GetDailyQuestsData()._Quests.Single(q => q._ID == upgradeQuest).IsFinishedUnclaimedReward()));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int coins = player.Coins;

			DailyQuests.Get().ClaimQuestReward(upgradeQuest);

			// Claiming the finished upgrade quest pays 100 coins.
			Assert.Equal(coins + 100, player.Coins);
		}

		//! Headquarters level 2 (commander level 2 first) is the first tier of OperationConqueror: 5 gems, once.
		[Fact]
		public void Achievements_CloudStartSignsInToPlayGames_SoHeadquartersLevel2UnlocksAndPaysItsAchievementOnce()
		{
			StartApp();
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			HeadquartersBuildingDataHandler headquarters = GameData.Get().HeadquartersBuildingDataHandler;
			// The added experience raises the commander level that the second headquarters upgrade
			// needs.
			player.AddDebugExperience(100);
			int hardCurrency = player.HardCurrency;

			headquarters.UpgradeBuilingLevel();
			Assert.True(WaitUntil(() => headquarters.BuildingLevel == 1));
			headquarters.UpgradeBuilingLevel();
			Assert.True(WaitUntil(() => headquarters.BuildingLevel == 2));
			// One more engine step lets the achievement unlock and its payout run after the level
			// change.
			Engine.Step();

			// Level 2 unlocks only the first tier. It pays 5 gems and records the unlock in the
			// save under "achievements".
			Assert.True(AchievementManager.Get().IsAchievementUnlocked("OperationConquerorL1"));
			Assert.False(AchievementManager.Get().IsAchievementUnlocked("OperationConquerorL2"));
			Assert.Equal(hardCurrency + 5, player.HardCurrency);
			Assert.Equal("OperationConquerorL1", GameSaveController.Get().GetString("achievements"));

			// Unlocking an achievement that is already unlocked pays nothing, so the currency
			// stays at +5.
			AchievementManager.Get().Unlock("OperationConquerorL1");
			Engine.Step();
			Assert.Equal(hardCurrency + 5, player.HardCurrency);
		}

		[Fact]
		public void LinkCode_ShownToOneUser_TypedOnAnotherUsersDevice_SignsInAsThatUserWithItsSave()
		{
			StartApp();
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			Engine.Step();
			// The first user: 77 gems, no coins, the headquarters at level 2 (the other user's not built).
			GameData.Get().PlayerDataHandler.AddHardCurrency(27, false);
			GameData.Get().PlayerDataHandler.SpendSoftCurrency(new SoftCurrency { _Coins = 1000 });
			GameSaveController.Get().SetInt("Headquarters/BuildingLevel", 2);
			// Going through old_device_button and another_device_button asks the server for a link
			// code, shown as 8 characters.
			OpenSettingsPage("link_device_button", "old_device_button", "another_device_button");
			Text codeText = GameObject.Find("settings_page/link_code_text").GetComponent<Text>();
			Assert.True(WaitUntil(() => codeText.text.Length == 8));
			string code = codeText.text;
			// The JSONPath recursive descent finds the key anywhere in the save. The wait holds
			// until user 1's save on the server carries the 77 gems the other device must receive.
			Assert.True(WaitUntil(() => (int?)_Server.GetSave(ServerUser)?.SelectToken("$..['PlayerData/HardCurrency']") == 77));

			// Another user's device: its own Play Games account signs in (a new cloud user) and types the code.
			ResetEngine();
			Host.Program.RegisterScenes();
			// Scene 1 is registered again so that, after its usual build, a different debug Play
			// Games user is set, which makes the server create a second user.
			Engine.RegisterScene(1, "app_root", () => { Host.Scene1.Build(); GooglePlayGames.PlayGamesPlatform.SetDebugUser("other-player", "Other"); });
			SceneManager.LoadScene(1);
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			Engine.Step();
			// A fresh server numbers its users in order, so this second account is user 2.
			Assert.Equal((ServerUser + 1).ToString(), Cloud.Get().AuthenticatedUser.UserID);
			OpenSettingsPage("link_device_button", "new_device_button");
			// The code is typed in lower case, so the link has to accept it regardless of case.
			GameObject.Find("settings_page/link_code_input").GetComponent<InputField>().text = code.ToLowerInvariant();
			Click("UIRoot/SettingsScreen/okay_button");

			// The base comes again, with the first user's save, none of this device's values to be sent.
			Assert.True(WaitUntil(() => GameObject.Find("UIRoot/PlayerStatusBarScreen/soft_currency_indicator/currency_value_indicator/value_label")?.GetComponent<Text>().text == "0"));
			Assert.Equal(ServerUser.ToString(), Cloud.Get().AuthenticatedUser.UserID);
			Assert.Equal(77, GameData.Get().PlayerDataHandler.HardCurrency);
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written != null));
			// Writing again leaves user 1's coins at 0, which shows none of the second device's
			// values went to the linked account.
			Assert.Equal(0, (int)_Server.GetSave(ServerUser).SelectToken("$..['PlayerData/SoftCurrency']"));
		}

		[Fact]
		public void LinkCode_ThatNoAccountHas_IsRefused_AndTheDeviceGoesOnSignedInWithItsOwnSave()
		{
			StartApp();
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			Engine.Step();
			GameData.Get().PlayerDataHandler.AddHardCurrency(27, false);
			OpenSettingsPage("link_device_button", "new_device_button");
			// A code that no account holds.
			GameObject.Find("settings_page/link_code_input").GetComponent<InputField>().text = "ZZZZ9999";
			Click("UIRoot/SettingsScreen/okay_button");

			Assert.True(WaitUntil(() => GameObject.Find("settings_page/upper_message_text")?.GetComponent<Text>().text == Localisation.Get().GetString("DEVICE_LINK_WRONG_CODE")));
			// No new user for the code: the device's own user is signed in again, and its save is written to it.
			Assert.Equal(ServerUser.ToString(), Cloud.Get().AuthenticatedUser.UserID);
			Assert.Equal(77, GameData.Get().PlayerDataHandler.HardCurrency);
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written != null));
			// The save written after the refusal lands on user 1 with its 77 gems.
			Assert.Equal(77, (int)_Server.GetSave(ServerUser).SelectToken("$..['PlayerData/HardCurrency']"));
		}
		#endregion

		#region Rules the jobs rest on
		[Fact]
		public void CloudReward_ClaimRefusedByTheServerIsRolledBack()
		{
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;
			CloudRewardsController rewards = CloudRewardsController.Get();
			rewards.RegisterReward(new CloudRewardsController.UnclaimedReward { _UniqueId = "SONY_FEATURE", _HardCurrency = 5 });

			// No reward is seeded on the server in this test, so the claim is refused. The 5 gems
			// paid at once are taken back, and the reward stays unclaimed.
			rewards.ClaimReward(rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature));
			Assert.Equal(hardCurrency + 5, player.HardCurrency);

			Assert.True(WaitUntil(() => player.HardCurrency == hardCurrency));
			Assert.NotNull(rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature));
		}

		//! The cloud save is read after the achievements woke: the unlocks it holds are kept at the start, before the data
		//! raises the events that would unlock and pay them again.
		[Fact]
		public void Achievements_UnlockedInTheCloudSave_AreKeptAtTheNextStartAndNotPaidAgain()
		{
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			int hardCurrency = GameData.Get().PlayerDataHandler.HardCurrency;
			GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
			// The saved headquarters level 2 would unlock the first tier and pay 5 gems again if
			// the stored unlock were not restored first.
			GameSaveController.Get().SetInt("Headquarters/BuildingLevel", 2);
			GameSaveController.Get().SetString("achievements", "OperationConquerorL1");
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written == GCRetCode.OK));

			ResetEngine();
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			Assert.True(AchievementManager.Get().IsAchievementUnlocked("OperationConquerorL1"));
			// Equal to the first run's starting amount, so no second payout happened.
			Assert.Equal(hardCurrency, GameData.Get().PlayerDataHandler.HardCurrency);
		}

		[Fact]
		public void CloudStart_BusyBaseWaitsInThePopupAndAsksAgain()
		{
			// The server answers that user 1's base is busy, with 2 passed as given. The start
			// then waits in the popup and asks again until it can go on.
			_Server.SetBaseBusy(ServerUser, 2);
			StartApp();

			Assert.True(WaitUntil(() => WaitingPopupScreen.Get().IsOpenedOrOpening));
			Assert.False(_GameStarted);

			Assert.True(WaitUntil(() => _GameStarted));
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Resets the engine and the started flag together, so every restart waits for its own
		/// initialization.
		/// </summary>
		private void ResetEngine()
		{
			Engine.Reset();
			_GameStarted = false;
		}

		//! The settings screen of the base, its account page, then a click on each button of the pages that follow.
		private static void OpenSettingsPage(params string[] buttons)
		{
			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_settings_screen_button");
			Click("settings_page/accounts_button");
			foreach (string button in buttons)
				Click("settings_page/" + button);
		}

		//! The host's scene 1 with the save on the cloud (the server stand-in), its debug user signing in.
		private void StartApp(CloudServer server = null)
		{
			// Uses the test's own server unless another is passed. The handler is attached right
			// after TestUtil.StartApp returns.
			TestUtil.StartApp(server ?? _Server);
			GameController.Get()._OnUserInitializationFinished += () => _GameStarted = true;
		}
		#endregion
	}
}
