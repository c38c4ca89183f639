/*
 * Tests of the building, skill, hospital, workshop, scrapyard, commander-reward and save handlers,
 * started from a save given as key and value pairs. Coin assertions count down from the 1000 coins
 * a save starts with when it sets none. Steps that take time are awaited with WaitUntil. The saved
 * results are read back as PlayerPrefs strings. The last test writes PlayerPrefs to the
 * SaveFolderTests folder and restarts on it.
 */
using Our;
using Our.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// The game data and its offline save, through GameData.Get() and the handlers as the game joins them: the save
	/// controller of the host's scene 1 (PlayerPrefs client) initialises the data from Resources/GameData/game_data.json, the
	/// purchases go through GamePurchaseManager, and PlayerDataController pumps the timers. The timers finish on the
	/// real clock (the server time), so the tests run frames while real time passes.
	/// </summary>
	public class DataTests : SaveFolderTests
	{
		//! The host's scenes up to the base (scene 1's save and timer pump, the base scene's purchase manager and message
		//! boxes), on the given save.
		private static GameData StartGame(params (string key, int value)[] save)
		{
			// The pairs go into the save before the scenes start; GameData.Get() then returns the
			// data those scenes initialised.
			TestUtil.StartBase(save);
			return GameData.Get();
		}

		private static string Saved(string key)
		{
			// The null default means a key that was never written reads as null, so an assertion
			// against "0" or "1" fails rather than passing on a default.
			return PlayerPrefs.GetString(key, null);
		}

		[Fact]
		public void BuildingUpgrade_IsNotAffordableWithoutEnoughSoftCurrency()
		{
			// At level 1 the upgrade is possible in itself, but 100 soft currency is short of its
			// price, so only the currency check fails.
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
			// The coins are still the starting 1000, so the refused upgrade charged nothing.
			Assert.Equal(1000, data.PlayerDataHandler.Coins);
		}

		[Fact]
		public void SoldierSkill_ActivatesAfterItsTimeAndItsPartnerDeactivates()
		{
			// Toughness starts activated; Firepower is the skill paired with it on the first
			// level.
			GameData data = StartGame(("Rifleman/BuildingLevel", 2), ("Rifleman/Skills/RiflemanToughness/Activated", 1));
			SoldierDataHandlerBase rifleman = data.RiflemanDataHandler;
			SkillDataHandlerBase toughness = rifleman.SkillTree.LevelSkillList[0]._SkillA;
			SkillDataHandlerBase firepower = toughness.FindPairedSkill();
			Assert.True(toughness.IsActivated);

			// Activating charges 200 coins at once, but the skill is only in progress. Toughness
			// stays active until Firepower finishes; then it is switched off, and both flags are
			// saved as "0" and "1".
			firepower.ActivateSkill();

			Assert.Equal(1000 - 200, data.PlayerDataHandler.Coins);
			Assert.True(firepower.IsActivatingInProgress());
			Assert.True(toughness.IsActivated);
			Assert.True(WaitUntil(() => firepower.IsActivated));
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

			// Two injured riflemen fill the two beds of a level-1 hospital.
			hospital.StartHealingSoldier(rifleman);
			hospital.StartHealingSoldier(rifleman);

			// Both soldiers count as healed as soon as they are in a bed, at 20 coins each.
			// InjuredSoldiers only drops to 0 when their timers finish, which also raises the
			// event once per soldier.
			Assert.Equal(2, hospital.CalcHealedSoldiersCount());
			Assert.Equal(0, rifleman.CalcInjuredNotHealedSoldiersCount());
			Assert.Equal(1000 - 2 * 20, data.PlayerDataHandler.Coins);
			Assert.True(WaitUntil(() => rifleman.InjuredSoldiers == 0));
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
			// The third call, with no bed free, takes nobody: the healed count stays 2 and only
			// two soldiers' 40 coins are spent.
			hospital.StartHealingSoldier(data.RiflemanDataHandler);

			Assert.Equal(2, hospital.CalcHealedSoldiersCount());
			Assert.Equal(1000 - 2 * 20, data.PlayerDataHandler.Coins);
			Assert.True(WaitUntil(() => !hospital.IsHealingSoldiers()));
		}

		//! One emplacement upgrades at a time: a second is refused and costs nothing until the first is done.
		[Fact]
		public void Workshop_RefusesASecondEmplacementWhileOneIsUpgrading()
		{
			GameData data = StartGame(("Workshop/BuildingLevel", 1), ("Emplacement/TurretMachinegun/Level", 1), ("Emplacement/TurretMortar/Level", 1));
			EmplacementDataHandlerBase machinegun = data.TurretMachinegunDataHandler;
			EmplacementDataHandlerBase mortar = data.TurretMortarDataHandler;
			EmplacementDataHandlerBase started = null;
			data.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading += e => started = e;

			// Upgrade returns true, raises the workshop's start event with this emplacement and
			// charges 300 coins.
			Assert.True(machinegun.Upgrade());
			Assert.Same(machinegun, started);
			Assert.Equal(1000 - 300, data.PlayerDataHandler.Coins);

			// The refusal returns false and leaves the coins unchanged.
			Assert.False(mortar.Upgrade());
			Assert.Equal(1000 - 300, data.PlayerDataHandler.Coins);

			Assert.True(WaitUntil(() => machinegun.CurrentLevel == 2));
			// Once the machine gun reaches level 2, the workshop is free again and the mortar can
			// upgrade.
			Assert.True(mortar.CanUpgradeNow());
		}

		[Fact]
		public void Scrapyard_SendsNoMissionWithoutAFreeScout_AndCollectsNothingBeforeItIsBack()
		{
			GameData data = StartGame(("Scrapyard/BuildingLevel", 1));
			ScrapyardBuildingDataHandler scrapyard = data.ScrapyardDataHandler;
			Assert.True(scrapyard.StartScoutMission(0));

			// With the only scout out, a second mission is refused. Collecting before the scout is
			// back returns false.
			Assert.False(scrapyard.StartScoutMission(0));
			Assert.False(scrapyard.CollectRewardsFromMission(0));

			Assert.True(WaitUntil(() => scrapyard.CanCollectRewardsFromMission(0)));
			scrapyard.CollectRewardsFromMission(0);
		}

		[Fact]
		public void CommanderLevelUpReward_IsGrantedOncePerLevel()
		{
			// 90 + 60 + 60 + 60 experience: commander level 3, rewarded up to level 1.
			GameData data = StartGame(("Headquarters/BuildingLevel", 2), ("Rifleman/BuildingLevel", 2), ("Vault/BuildingLevel", 2), ("Workshop/BuildingLevel", 2));
			PlayerDataHandler player = data.PlayerDataHandler;
			Assert.Equal(3, player.Level);

			// Only levels 2 and 3 are pending, giving 10 and 20 hard currency on top of the
			// starting 50. The third call finds nothing left to give, and the last rewarded level
			// is saved as "3".
			player.GivePendingRewardForLevel();
			player.GivePendingRewardForLevel();
			player.GivePendingRewardForLevel();

			Assert.Equal(50 + 10 + 20, player.HardCurrency);
			Assert.False(player.IsPendingRewardForLevel());
			Assert.Equal("3", Saved(PlayerDataHandler._LastReceivedRewardsLevelSaveKey));
		}

		[Fact]
		public void DebugMenu_CoinsCheatOfADevelopmentBuildAddsAThousandCoins()
		{
			// The flag is set before the game starts so that the debug menu is there.
			Debug.isDebugBuild = true;
			PlayerDataHandler player = StartGame().PlayerDataHandler;
			int coins = player.Coins;

			// Each click opens the next level of the menu. Engine.Step then runs a frame so the
			// following button can be found; the button name labels a failed assert.
			foreach (string button in new[] { "+ Debug", "+ Cheats", "+ Currency", "Add Coins" })
			{
				Assert.True(Engine.ClickGui(button), button);
				Engine.Step();
			}

			Assert.Equal(coins + 1000, player.Coins);
		}

		[Fact]
		public void Save_WrittenAndReadBackGivesTheSameValues()
		{
			GameData data = StartGame(("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 3));
			data.PlayerDataHandler.AddHardCurrency(5);
			// Upgrading from level 1 costs 500 of the 1000 coins, and the hard currency becomes 50
			// + 5 = 55.
			data.RiflemanBuildingDataHandler.UpgradeBuilingLevel();
			Assert.True(WaitUntil(() => data.RiflemanBuildingDataHandler.BuildingLevel == 2));
			PlayerPrefs.Save();

			// Restarting on the same save folder with no pairs makes the second game read only
			// what was written, so every value must come back from the save.
			Engine.Reset(_SaveFolder);
			GameData loaded = StartGame();

			Assert.Equal(2, loaded.RiflemanBuildingDataHandler.BuildingLevel);
			Assert.Equal(500, loaded.PlayerDataHandler.Coins);
			Assert.Equal(55, loaded.PlayerDataHandler.HardCurrency);
			Assert.Equal(3, loaded.RiflemanDataHandler.InjuredSoldiers);
		}
	}
}
