using System;
using System.IO;
using System.Linq;
using DalviVex;
using Gamajun.Web;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using UnityEngine;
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
		//! The first user a fresh server creates: scene 1's debug user.
		private const uint ServerUser = 1;

		private readonly CloudServer _Server = new CloudServer();
		private bool _GameStarted;

		public CloudGameTests()
		{
			_Server.Start();
			ResetEngine();
		}

		public void Dispose()
		{
			TestUtil.Reset();
			_Server.Stop();
		}

		#region Jobs
		[Fact]
		public void CloudStart_RunsTheStagesAndStartsTheGameSignedInWithoutASave()
		{
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			Assert.True(Cloud.Get().IsAuthenticated());
			Assert.Equal(ServerUser.ToString(), Cloud.Get().AuthenticatedUser.UserID);
			// The social stage signed in through the debug platform and loaded its profile.
			SocialProfile profile = SocialController.Get().GetDebug().PlayerInfo.UserProfile;
			Assert.Equal(Host.Scene1.DebugUserID, profile.ID);
			Assert.Equal(SocialServiceType.Debug, profile.Service);
			Assert.True(GameData.Get().DataInitialized);
			Assert.False(GameSaveController.Get().HasKey("PlayerData/HardCurrency"));
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
		}

		[Fact]
		public void CloudStart_RefusedClientVersionEndsInTheVersionDialog()
		{
			_Server.SetMinimumClientVersion(new Version(1, 0, 0, 0));
			StartApp();

			Assert.True(WaitUntil(() => DialogManager.Instance.OpenDialogText != null));
			Assert.StartsWith(Localisation.Get().GetString("CLIENT_VERSION_NOT_SUPPORTED_TITLE", "108"), DialogManager.Instance.OpenDialogText);
			Assert.False(_GameStarted);

			DialogManager.Instance.Answer(true);
			Assert.True(Application.IsQuitting);
		}

		[Fact]
		public void CloudSave_WrittenIsReadBackAtTheNextStart()
		{
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
			GameSaveController.Get().SetInt("PlayerData/HardCurrency", 77);
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written != null));
			Assert.Equal(GCRetCode.OK, written);

			ResetEngine();
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			Assert.Equal(77, GameSaveController.Get().GetInt("PlayerData/HardCurrency", 0));
		}

		[Fact]
		public void CloudSave_KeptInTheServersStateFileIsReadThroughTheNextServer()
		{
			string file = Path.Combine(Path.GetTempPath(), "cloud-state-" + Guid.NewGuid().ToString("N") + ".json");
			_Server.KeepState(file);
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
			GameSaveController.Get().SetInt("PlayerData/HardCurrency", 77);
			GCRetCode? written = null;
			GameSaveController.Get().SerializeToCloudStorage(result => written = result);
			Assert.True(WaitUntil(() => written == GCRetCode.OK));

			ResetEngine();
			CloudServer next = new CloudServer();
			next.KeepState(file);
			next.Start();
			try
			{
				StartApp(next);
				Assert.True(WaitUntil(() => _GameStarted));
				// The same account signs in as the same user and reads its save.
				Assert.Equal(ServerUser.ToString(), Cloud.Get().AuthenticatedUser.UserID);
				Assert.Equal(77, GameSaveController.Get().GetInt("PlayerData/HardCurrency", 0));
			}
			finally
			{
				next.Stop();
				File.Delete(file);
			}
		}

		[Fact]
		public void CloudReward_ClaimedIsKeptWhenTheServerAgrees()
		{
			_Server.AddReward(ServerUser, "SONY_FEATURE");
			StartApp();
			Assert.True(WaitUntil(() => _GameStarted));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;
			CloudRewardsController rewards = CloudRewardsController.Get();
			rewards.RegisterReward(new CloudRewardsController.UnclaimedReward { _UniqueId = "SONY_FEATURE", _HardCurrency = 5 });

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
			QuanolixCloud.GetLeaderboardModule().AddScore("GlobalVictoryPoints", 500, result => scored = result);
			Assert.True(WaitUntil(() => scored != null));

			bool? refreshed = null;
			GameLeaderboards.Get().RefreshLeaderboard(GameLeaderboards.Board.GlobalVictoryPoints, success => refreshed = success);

			Assert.True(WaitUntil(() => refreshed != null));
			Assert.True(refreshed);
			Our.LeaderboardEntry entry = Assert.Single(GameLeaderboards.Get().GetEntries(GameLeaderboards.Board.GlobalVictoryPoints));
			Assert.Equal(ServerUser.ToString(), entry.UserID);
			Assert.Equal(1UL, entry.Rank);
			Assert.Equal(500UL, entry.Score);
			Assert.True(entry.IsMe);
		}

		[Fact]
		public void WarReportOfTheDefenseHistoryReachesTheMessageList()
		{
			_Server.AddDefenseReport(ServerUser, "42", true, 10, 5);
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			WebMessageMPResult report = Assert.IsType<WebMessageMPResult>(Assert.Single(StandardWebMessagesController.Get().AllMessages));
			Assert.Equal("ID:42", report._EnemyName);
			Assert.True(report._SuccessfullDefense);
			Assert.Equal(10, report._LostResources._Coins);
			Assert.Equal(5, report._LostResources._Resources);
		}

		[Fact]
		public void DailyQuests_OfTheDayComeWithTheSignIn_AndTheServerCountsTheirEvents()
		{
			_Server.SetDailyQuestsData(JObject.FromObject(GameData.Get().CloudDailyQuestsData), 5);
			StartApp();

			Assert.True(WaitUntil(() => _GameStarted));
			// In the base, the daily quests hold the quests of the sign-in.
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			UserDailyQuestsData quests = DailyQuests.Get().GetDailyQuestsData();
			Assert.NotNull(quests);
			Assert.Equal(5, quests._FinalRewardHC);
			int[] destroyQuests = quests._Quests.Where(q => q.GetQuestDescription()._Type == DailyQuestType.DestroyEmplacement).Select(q => q._ID).ToArray();
			Assert.NotEmpty(destroyQuests);

			GameplayEventLogger.Get().SendEmplacementDestroyedByPrimary("Turret");

			Assert.True(WaitUntil(() => DailyQuests.Get().GetDailyQuestsData()._Quests.Where(q => q._ActionCount == 1).Select(q => q._ID).SequenceEqual(destroyQuests)));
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

			rewards.ClaimReward(rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature));
			Assert.Equal(hardCurrency + 5, player.HardCurrency);

			Assert.True(WaitUntil(() => player.HardCurrency == hardCurrency));
			Assert.NotNull(rewards.FindUnclaimedReward(CloudRewardsController.RewardType.SonyFeature));
		}

		[Fact]
		public void CloudStart_BusyBaseWaitsInThePopupAndAsksAgain()
		{
			_Server.SetBaseBusy(ServerUser, 2);
			StartApp();

			Assert.True(WaitUntil(() => WaitingPopupScreen.Get().IsOpenedOrOpening));
			Assert.False(_GameStarted);

			Assert.True(WaitUntil(() => _GameStarted));
		}
		#endregion

		#region Helpers
		private void ResetEngine()
		{
			Engine.Reset();
			_GameStarted = false;
		}

		//! The host's scene 1 with the save on the cloud (the server stand-in), its debug user signing in.
		private void StartApp(CloudServer server = null)
		{
			TestUtil.StartApp(server ?? _Server);
			GameController.Get()._OnUserInitializationFinished += () => _GameStarted = true;
		}
		#endregion
	}
}
