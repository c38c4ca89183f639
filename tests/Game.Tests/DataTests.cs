using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Our;
using Our.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game data and its offline save, through GameData.Get() and the handlers as the game joins them: the save
	/// controller of scene 1 (PlayerPrefs client) initialises the data from Resources/GameData/game_data.json, the
	/// purchases go through GamePurchaseManager, and PlayerDataController pumps the timers. The timers finish on the
	/// real clock (the server time), so the tests run frames while real time passes.
	/// </summary>
	public class DataTests : IDisposable
	{
		private readonly string _SaveFolder = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));

		public DataTests()
		{
			Engine.Reset(_SaveFolder);
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(_SaveFolder, true);
		}

		//! Scene 1's save and timer pump, and the base scene's purchase manager and message boxes, on the given save.
		private static GameData StartGame(params (string key, long value)[] save)
		{
			foreach (var (key, value) in save)
				PlayerPrefs.SetString(key, value.ToString());

			new GameObject("App", typeof(App));
			new GameObject("TCSoundManager", typeof(TCSoundManager));
			new GameObject("Cloud", typeof(Cloud));
			new GameObject("GameSaveController", typeof(GameSaveController));
			new GameObject("PlayerDataController", typeof(PlayerDataController));
			new GameObject("GameController", typeof(GameController));
			new GameObject("AnalyticsController", typeof(AnalyticsController));
			new GameObject("AnalyticsEventSender", typeof(AnalyticsEventSender));
			new GameObject("GamePurchaseManager", typeof(GamePurchaseManager));
			new GameObject("GamePurchaseMessageBoxScreen", typeof(RectTransform), typeof(GamePurchaseMessageBoxScreen));
			new GameObject("MilitaryBaseUpgradeBuildingScreen", typeof(RectTransform), typeof(MilitaryBaseUpgradeBuildingScreen));
			Engine.Step();
			return GameData.Get();
		}

		//! Runs frames until the condition holds, for at most the given real seconds.
		private static bool RunUntil(Func<bool> condition, double realSeconds = 5)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > realSeconds)
					return false;
				Engine.Step(0.1f);
				Thread.Sleep(20);
			}
			return true;
		}

		private static string Saved(string key)
		{
			return PlayerPrefs.GetString(key, null);
		}

		[Fact]
		public void BuildingUpgrade_SpendsSoftCurrencyRunsItsTimerAndRaisesTheLevelSavedUnderItsKey()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 1));
			RiflemanBuildingDataHandler building = data.RiflemanBuildingDataHandler;

			building.UpgradeBuilingLevel();

			Assert.True(building.IsUpgrading);
			Assert.Equal(1000 - 500, data.PlayerDataHandler.Coins);
			Assert.Equal("500", Saved("PlayerData/SoftCurrency"));
			Assert.NotNull(Saved("Rifleman/BuildingUpgradeTimer"));
			Assert.Equal(1, building.BuildingLevel);

			Assert.True(RunUntil(() => building.BuildingLevel == 2));
			Assert.False(building.IsUpgrading);
			Assert.Equal("2", Saved("Rifleman/BuildingLevel"));
		}

		[Fact]
		public void BuildingUpgrade_IsNotAffordableWithoutEnoughSoftCurrency()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 1), ("PlayerData/SoftCurrency", 100));

			Assert.True(data.RiflemanBuildingDataHandler.CanUpgradeBuildingLevel());
			Assert.False(data.RiflemanBuildingDataHandler.CanUpgradeBuildingLevelWithCurrSoftCurrency());
		}

		[Fact]
		public void BuildingUpgrade_AboveTheCommanderLevelIsNotStarted()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 2));

			data.RiflemanBuildingDataHandler.UpgradeBuilingLevel();

			Assert.False(data.RiflemanBuildingDataHandler.IsUpgrading);
			Assert.Equal(1000, data.PlayerDataHandler.Coins);
		}

		[Fact]
		public void SoldierSkill_ActivatesAfterItsTimeAndItsPartnerDeactivates()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 2), ("Rifleman/Skills/RiflemanToughness/Activated", 1));
			SoldierDataHandlerBase rifleman = data.RiflemanDataHandler;
			SkillDataHandlerBase toughness = rifleman.SkillTree.LevelSkillList[0]._SkillA;
			SkillDataHandlerBase firepower = toughness.FindPairedSkill();
			Assert.True(toughness.IsActivated);

			firepower.ActivateSkill();

			Assert.Equal(1000 - 200, data.PlayerDataHandler.Coins);
			Assert.True(firepower.IsActivatingInProgress());
			Assert.True(toughness.IsActivated);
			Assert.True(RunUntil(() => firepower.IsActivated));
			Assert.False(toughness.IsActivated);
			Assert.Equal("0", Saved("Rifleman/Skills/RiflemanToughness/Activated"));
			Assert.Equal("1", Saved("Rifleman/Skills/RiflemanFirepower/Activated"));
		}

		[Fact]
		public void Hospital_HealsInjuredSoldiersInItsBeds()
		{
			GameData data = StartGame(("Hospital/BuildingLevel", 1), ("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 2));
			HospitalBuildingDataHandler hospital = data.HospitalDataHandler;
			SoldierDataHandlerBase rifleman = data.RiflemanDataHandler;
			int healed = 0;
			hospital._OnSoldierFinishedHealing += (bed, soldier) => healed++;

			hospital.StartHealingSoldier(rifleman);
			hospital.StartHealingSoldier(rifleman);

			Assert.Equal(2, hospital.CalcHealedSoldiersCount());
			Assert.Equal(0, rifleman.CalcInjuredNotHealedSoldiersCount());
			Assert.Equal(1000 - 2 * 20, data.PlayerDataHandler.Coins);
			Assert.True(RunUntil(() => rifleman.InjuredSoldiers == 0));
			Assert.Equal(2, healed);
			Assert.False(hospital.IsHealingSoldiers());
			Assert.Equal("0", Saved("Rifleman/InjuredSoldiers"));
		}

		[Fact]
		public void Hospital_TakesNoSoldierWhenEveryBedIsTaken()
		{
			GameData data = StartGame(("Hospital/BuildingLevel", 1), ("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 3));
			HospitalBuildingDataHandler hospital = data.HospitalDataHandler;
			hospital.StartHealingSoldier(data.RiflemanDataHandler);
			hospital.StartHealingSoldier(data.RiflemanDataHandler);

			Assert.False(hospital.IsAvailableBedForSoldier());
			hospital.StartHealingSoldier(data.RiflemanDataHandler);

			Assert.Equal(2, hospital.CalcHealedSoldiersCount());
			Assert.Equal(1000 - 2 * 20, data.PlayerDataHandler.Coins);
			Assert.True(RunUntil(() => !hospital.IsHealingSoldiers()));
		}

		[Fact]
		public void Workshop_UpgradesOneEmplacementWhileASecondIsRefused()
		{
			GameData data = StartGame(("Workshop/BuildingLevel", 1), ("Emplacement/TurretMachinegun/Level", 1), ("Emplacement/TurretMortar/Level", 1));
			EmplacementDataHandlerBase machinegun = data.TurretMachinegunDataHandler;
			EmplacementDataHandlerBase mortar = data.TurretMortarDataHandler;
			EmplacementDataHandlerBase started = null;
			data.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading += e => started = e;

			Assert.True(machinegun.Upgrade());
			Assert.Same(machinegun, started);
			Assert.True(data.WorkshopBuildingDataHandler.IsEmplacementUpgrading());
			Assert.Equal(1000 - 300, data.PlayerDataHandler.Coins);

			Assert.False(mortar.Upgrade());
			Assert.Equal(1000 - 300, data.PlayerDataHandler.Coins);

			Assert.True(RunUntil(() => machinegun.CurrentLevel == 2));
			Assert.Equal("2", Saved("Emplacement/TurretMachinegun/Level"));
			Assert.True(mortar.CanUpgradeNow());
		}

		[Fact]
		public void Scrapyard_ScoutMissionFinishesAndItsRewardIsCollected()
		{
			GameData data = StartGame(("Scrapyard/BuildingLevel", 1));
			ScrapyardBuildingDataHandler scrapyard = data.ScrapyardDataHandler;
			int coins = data.PlayerDataHandler.Coins, scrap = data.PlayerDataHandler.Resources;

			Assert.True(scrapyard.StartScoutMission(0));
			Assert.Equal(0, scrapyard.AvailableScoutsCount);
			Assert.False(scrapyard.CollectRewardsFromMission(0));

			Assert.True(RunUntil(() => scrapyard.CanCollectRewardsFromMission(0)));
			Assert.True(scrapyard.CollectRewardsFromMission(0));

			Assert.Equal(coins + 150, data.PlayerDataHandler.Coins);
			Assert.Equal(scrap + 60, data.PlayerDataHandler.Resources);
			Assert.False(scrapyard.IsOngoingScoutMissionOnSlot(0));
			Assert.Equal(1, scrapyard.AvailableScoutsCount);
		}

		[Fact]
		public void Scrapyard_SendsNoMissionWithoutAFreeScout()
		{
			GameData data = StartGame(("Scrapyard/BuildingLevel", 1));
			ScrapyardBuildingDataHandler scrapyard = data.ScrapyardDataHandler;
			Assert.True(scrapyard.StartScoutMission(0));

			Assert.False(scrapyard.StartScoutMission(0));

			Assert.True(RunUntil(() => scrapyard.CanCollectRewardsFromMission(0)));
			scrapyard.CollectRewardsFromMission(0);
		}

		[Fact]
		public void CommanderLevelUpReward_IsGrantedOncePerLevel()
		{
			// 90 + 60 + 60 + 60 experience: commander level 3, rewarded up to level 1.
			GameData data = StartGame(("Headquarters/BuildingLevel", 2), ("Rifleman/BuildingLevel", 2), ("Vault/BuildingLevel", 2), ("Workshop/BuildingLevel", 2));
			PlayerDataHandler player = data.PlayerDataHandler;
			Assert.Equal(3, player.Level);

			player.GivePendingRewardForLevel();
			player.GivePendingRewardForLevel();
			player.GivePendingRewardForLevel();

			Assert.Equal(50 + 10 + 20, player.HardCurrency);
			Assert.False(player.IsPendingRewardForLevel());
			Assert.Equal("3", Saved(PlayerDataHandler._LastReceivedRewardsLevelSaveKey));
		}

		[Fact]
		public void Save_WrittenAndReadBackGivesTheSameValues()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 3));
			data.PlayerDataHandler.AddHardCurrency(5);
			data.RiflemanBuildingDataHandler.UpgradeBuilingLevel();
			Assert.True(RunUntil(() => data.RiflemanBuildingDataHandler.BuildingLevel == 2));
			PlayerPrefs.Save();

			Engine.Reset(_SaveFolder);
			GameData loaded = StartGame();

			Assert.Equal(2, loaded.RiflemanBuildingDataHandler.BuildingLevel);
			Assert.Equal(500, loaded.PlayerDataHandler.Coins);
			Assert.Equal(55, loaded.PlayerDataHandler.HardCurrency);
			Assert.Equal(3, loaded.RiflemanDataHandler.InjuredSoldiers);
		}
	}
}
