/*
 * Each fact starts the base from a save seeded with the key/value pairs passed to StartBase, such
 * as a building's level, injured soldiers or a tutorial counter. It then clicks objects found by
 * their hierarchy path and checks three things: whether screens are open and what their labels
 * say, the GameData handlers, and the keys in GameSaveController. Steps that finish on a game
 * timer are polled with WaitUntil, and its result is asserted. Screens are found under UIRoot and
 * buildings under MilitaryBaseBuildings.
 */
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// The military base through its buildings and screens as the host's base scene joins them (reached from the
	/// host's scene 1, on its save and timer pump): a click on a building opens its actions, whose buttons open
	/// the info, upgrade and building screens; the settings pages, the tech tree, the status bar and the first tutorial.
	/// The game data timers run on the real clock, so the tests that wait for one run frames while real time passes.
	/// </summary>
	public class BaseTests : SaveFolderTests
	{
		#region Helpers

		/// <summary>
		/// GameObject.Find returns null for a path that matches nothing or an inactive object, so a
		/// missing label fails here with a NullReferenceException rather than an assertion message.
		/// </summary>
		private static string TextOf(string path)
		{
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		//! A click on the building, then on one of its action buttons.
		private static void BuildingAction(string building, string button)
		{
			Click("MilitaryBaseBuildings/" + building);
			// This path resolves only if the building click opened the actions screen and this
			// button is active on it.
			Click("UIRoot/MilitaryBaseBuildingActions/" + button);
		}

		#endregion

		[Fact]
		public void Building_ClickShowsItsActions_BuildUntilBuilt()
		{
			// Only the headquarters is seeded as built. The rifleman building stays at level 0,
			// which is why it offers Build and no enter button.
			StartBase(("Headquarters/BuildingLevel", 1));

			Click("MilitaryBaseBuildings/Rifleman");
			Assert.Same(MilitaryBaseBuildingRifleman.Get(), MilitaryBaseBuildingBase.CurrentlyActiveBuilding);
			// A null here means the enter button is inactive or absent for an unbuilt building,
			// because GameObject.Find skips inactive objects.
			Assert.Null(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_enter"));
			Assert.Equal("Build", TextOf("UIRoot/MilitaryBaseBuildingActions/button_upgrade/button_upgrade_text"));

			// The second building click reuses the same actions screen, so the button set and the
			// label must be refreshed for the headquarters.
			Click("MilitaryBaseBuildings/Headquarters");
			Assert.NotNull(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_enter"));
			Assert.Equal("Upgrade", TextOf("UIRoot/MilitaryBaseBuildingActions/button_upgrade/button_upgrade_text"));
		}

		[Fact]
		public void Building_LockedByCommanderLevel_WarnsAndOffersNoUpgrade()
		{
			StartBase();
			// The requirement is changed after the base has started, so this only locks the
			// hospital if the requirement is read when the building is clicked.
			GameData.Get().HospitalDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel = 5;

			Click("MilitaryBaseBuildings/Hospital");

			Assert.True(SimpleMessagePopup.Get().IsOpenedOrOpening);
			// A locked building still opens its actions next to the warning popup. Only the
			// upgrade button is left out.
			Assert.True(MilitaryBaseBuildingActions.Get().IsOpenedOrOpening);
			Assert.Null(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_upgrade"));
		}

		[Fact]
		public void InfoButton_OpensTheBuildingsInfo()
		{
			StartBase();

			BuildingAction("Workshop", "button_info");

			Assert.True(MilitaryBaseBuildingInfoScreen.Get().IsOpenedOrOpening);
			// The name label must match the workshop's data handler, not some other building's
			// name.
			Assert.Equal(GameData.Get().WorkshopBuildingDataHandler.BuildingName, TextOf("UIRoot/MilitaryBaseBuildingInfoScreen/building_name_text"));
		}

		//! The status bar shows the coins left; the timer and the coins are saved at once, the level when it is built.
		[Fact]
		public void UpgradeButton_BuildsTheBuildingToTheNextLevelAndSavesIt()
		{
			StartBase();
			RiflemanBuildingDataHandler rifleman = GameData.Get().RiflemanBuildingDataHandler;
			string coinsLabel = "UIRoot/PlayerStatusBarScreen/soft_currency_indicator/currency_value_indicator/value_label";
			// A fresh save shows 1 000 coins, with thousands grouped by a space in the status bar.
			Assert.Equal("1 000", TextOf(coinsLabel));

			BuildingAction("Rifleman", "button_upgrade");
			Assert.True(MilitaryBaseUpgradeBuildingScreen.Get().IsOpenedOrOpening);
			Click("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_button");

			Assert.True(rifleman.IsUpgrading);
			Assert.False(MilitaryBaseUpgradeBuildingScreen.Get().IsOpenedOrOpening);
			// The balance goes from 1 000 to 800, so building the rifleman's first level costs 200
			// coins, and they are taken when the timer starts.
			Assert.Equal(800, GameData.Get().PlayerDataHandler.CurrentSoftCurrency[SoftCurrencyType.Coins]);
			Assert.Equal("800", TextOf(coinsLabel));
			Assert.Equal(800, GameSaveController.Get().GetInt("PlayerData/SoftCurrency", 0));
			Assert.NotNull(GameSaveController.Get().GetString("Rifleman/BuildingUpgradeTimer", null));
			// While the timer runs, the level is still 0. It changes only when the upgrade
			// finishes.
			Assert.Equal(0, rifleman.BuildingLevel);

			// The timer runs on the real clock, so this polls frames until the level reaches 1.
			// After that the saved level key and the building's label ("name 1") must follow.
			Assert.True(WaitUntil(() => rifleman.BuildingLevel == 1));
			Assert.False(rifleman.IsUpgrading);
			Assert.Equal(1, GameSaveController.Get().GetInt(rifleman.BuildingLevelSaveKey, 0));
			Assert.Equal(rifleman.BuildingName + " 1", TextOf("MilitaryBaseBuildings/Rifleman/label"));
		}

		//! Each building's enter button opens the building's own screen, filled from its data.
		[Fact]
		public void EnterButton_OpensEachBuildingsOwnScreen()
		{
			// All six buildings are seeded at level 1, because only built buildings offer an enter
			// button.
			StartBase(("Headquarters/BuildingLevel", 1), ("Rifleman/BuildingLevel", 1), ("Hospital/BuildingLevel", 1), ("CoverInstitute/BuildingLevel", 1),
				("Arsenal/BuildingLevel", 1), ("Commander/BuildingLevel", 1));

			BuildingAction("Rifleman", "button_enter");
			Assert.True(BuildingScreenRiffleman.Get().IsOpenedOrOpening);
			Assert.Equal(GameData.Get().RiflemanDataHandler.SoldierName, TextOf("UIRoot/BuildingScreenRiffleman/unit_name_text"));
			// The rifleman screen must have built at least one skill level row under its skill
			// tree.
			Assert.NotEmpty(GameObject.Find("UIRoot/BuildingScreenRiffleman/skill_tree_parent").GetComponentsInChildren<SkillLevelDataIndicatorUI>());

			BuildingAction("Hospital", "button_enter");
			Assert.True(BuildingScreenHospital.Get().IsOpenedOrOpening);
			BuildingScreenHospitalUnitInfoIndicator[] indicators = GameObject.Find("UIRoot/BuildingScreenHospital/unit_info_indicator_parent").GetComponentsInChildren<BuildingScreenHospitalUnitInfoIndicator>();
			// The hospital shows one indicator per soldier data handler. Each indicator's object
			// also carries a soldier indicator whose ParentScreen must point back to the hospital
			// screen.
			Assert.Equal(GameData.Get().GetSoldierDataHandlersCount(), indicators.Length);
			Assert.All(indicators, indicator => Assert.Same(BuildingScreenHospital.Get(), indicator.GetComponent<BuildingScreenHospitalSoldierIndicator>().ParentScreen));

			BuildingAction("CoverInstitute", "button_enter");
			Assert.True(BuildingScreenCover.Get().IsOpenedOrOpening);
			// The cover screen must be bound to the cover institute building and no other.
			Assert.IsType<MilitaryBaseBuildingCoverInstitute>(BuildingScreenCover.Get().MilitaryBaseBuilding);

			BuildingAction("Headquarters", "button_enter");
			Assert.True(BuildingScreenHeadquarters.Get().IsOpenedOrOpening);
			// The headquarters lists one mission indicator for each configuration in the first
			// mission set.
			Assert.Equal(GameData.Get().MissionDatabaseHandler._MissionSets[0]._MissionConfigurationList.Count,
				GameObject.Find("UIRoot/BuildingScreenHeadquarters/missions_scroll").GetComponentsInChildren<BuildingScreenHeadquartersMissionIndicator>().Length);
			// Selecting the first mission opens it, and its badge shows it opened.
			GameObject firstMission = GameObject.Find("UIRoot/BuildingScreenHeadquarters/missions_scroll").GetComponentInChildren<BuildingScreenHeadquartersMissionIndicator>().gameObject;
			// The click goes straight to the object found under the first indicator, not to a path
			// from the scene root, because every indicator has a button with this name.
			Engine.Click(firstMission.FindGameObject("mission_select_button"));
			// The first mission's badge animator must have its opened flag set.
			Assert.True(firstMission.FindGameObject("animator").GetComponent<Animator>().GetBool("opened"));

			// No screen is closed between these steps, so each building click has to reach the
			// building while the previous building's screen is still open.
			BuildingAction("Arsenal", "button_enter");
			Assert.True(BuildingScreenArsenal.Get().IsOpenedOrOpening);
			BuildingAction("Commander", "button_enter");
			Assert.True(BuildingScreenCommander.Get().IsOpenedOrOpening);
		}

		[Fact]
		public void SoldierSkill_LearningTakesItsPrice_AndTheNextPurchaseGoesThrough()
		{
			// The rifleman building is seeded at level 2. The test expects skill learning to be
			// available at that level.
			StartBase(("Rifleman/BuildingLevel", 2));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int coins = player.CurrentSoftCurrency[SoftCurrencyType.Coins];
			int gems = player.HardCurrency;

			BuildingAction("Rifleman", "button_enter");
			Click("UIRoot/BuildingScreenRiffleman/skill_tree_parent/skill_level_indicator/skill_a_button");
			Click("UIRoot/BuildingScreenRiffleman/change_skill_button");
			// Selecting skill A and then confirming it takes 200 coins.
			Assert.Equal(coins - 200, player.CurrentSoftCurrency[SoftCurrencyType.Coins]);

			Click("UIRoot/BuildingScreenRiffleman/purchase_elite_status_button");
			Assert.True(GameData.Get().RiflemanDataHandler.SkillTree.EliteStatusUnlocked);
			// Buying elite status unlocks it on the rifleman skill tree and costs 50 gems.
			Assert.Equal(gems - 50, player.HardCurrency);
		}

		// A soldier building's skill tree unlocks as its screen shows; after a restart the other soldier buildings' trees
		// are still locked.
		[Fact]
		public void SoldierSkillTree_UnlockedInOneBuilding_LeavesTheOthersLockedAfterARestart()
		{
			StartBase(("Rifleman/BuildingLevel", 2));
			BuildingAction("Rifleman", "button_enter");
			// Entering the building's screen is what unlocks its skill tree.
			Assert.True(GameData.Get().RiflemanBuildingDataHandler.SkillTreeLockDataHandler.IsUnlocked);
			// PlayerPrefs.Save writes the unlock out before the engine is reset on the same save
			// folder. Without it the reset could drop the unsaved unlock.
			PlayerPrefs.Save();

			Engine.Reset(_SaveFolder);
			// StartBase has no pairs here, so the rifleman unlock can only come from what was
			// saved before the reset.
			StartBase();
			Assert.True(GameData.Get().RiflemanBuildingDataHandler.SkillTreeLockDataHandler.IsUnlocked);
			Assert.False(GameData.Get().MachineGunnerBuildingDataHandler.SkillTreeLockDataHandler.IsUnlocked);
		}

		[Fact]
		public void InstantUpgrade_AsksFirst_ThenSpendsTheGems()
		{
			StartBase();
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int gems = player.HardCurrency;

			BuildingAction("Rifleman", "button_upgrade");
			// The rifleman building is unbuilt, so the upgrade screen offers Build.
			Assert.Equal("Build", TextOf("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_button_label"));
			Click("UIRoot/MilitaryBaseUpgradeBuildingScreen/instant_upgrade_button");
			Assert.True(GamePurchaseMessageBoxScreen.Get().IsOpenedOrOpening);
			// Opening the purchase box spends nothing. The gems are taken only when the purchase
			// is confirmed.
			Assert.Equal(gems, player.HardCurrency);

			Click("UIRoot/GamePurchaseMessageBoxScreen/purchase_button");
			// The instant purchase reaches level 1 at once, with no timer to wait for. The test
			// checks only that some gems were spent, not how many.
			Assert.Equal(1, GameData.Get().RiflemanBuildingDataHandler.BuildingLevel);
			Assert.True(player.HardCurrency < gems);
		}

		[Fact]
		public void InfoScreen_ShowsTheBuildingsOwnPanel_WithItsTalentDescriptionAndPropertyNames()
		{
			StartBase();
			string info = "UIRoot/MilitaryBaseBuildingInfoScreen/";

			BuildingAction("Rifleman", "button_info");
			// The rifleman's info screen shows its soldier panel with the talent name.
			Assert.Equal("Explosive Grenade", TextOf(info + "soldier_info_parent/soldier_talent_name_text"));
			// The info screen is closed first so that the headquarters' building click is not
			// blocked by it.
			Click(info + "close_button");
			BuildingAction("Headquarters", "button_info");

			// The headquarters has no soldier panel. It uses the non-unit panel, whose property
			// rows are read in hierarchy order.
			Assert.Null(GameObject.Find(info + "soldier_info_parent"));
			Assert.StartsWith("The heart of your base", TextOf(info + "description_text"));
			Assert.Equal(new[] { "Coin storage", "Scrap storage", "Command points" }, GameObject.Find(info + "non_unit_info_parent/status_parent")
				.GetComponentsInChildren<MilitaryBaseBuildingPropertyGUI>().Select(p => p.transform.Find("property_name_text").GetComponent<Text>().text));
		}

		[Fact]
		public void UpgradeScreen_ShowsTheArsenalsDamageBonusInPercent()
		{
			StartBase(("Arsenal/BuildingLevel", 1));

			BuildingAction("Arsenal", "button_upgrade");

			// The first child row of the upgrade screen holds the arsenal's damage bonus, shown as
			// a percentage with a plus sign.
			Transform row = GameObject.Find("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_properties_parent").transform.GetChild(0);
			Assert.Equal("Troop damage bonus", row.Find("property_name_text").GetComponent<Text>().text);
			Assert.Equal("+5%", row.Find("value_text").GetComponent<Text>().text);
		}

		[Fact]
		public void CoverBuilding_MakesItsCoverAvailable_ThenTheInstituteMakesAndTrainsIt()
		{
			// Only the cover institute is seeded. The Cover1x1 building is built during the test,
			// and its upgrade finishing is what creates the cover type.
			StartBase(("CoverInstitute/BuildingLevel", 1));
			CoverDataHandlerBase cover = GameData.Get().Cover1x1DataHandler;
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			string covers = "UIRoot/BuildingScreenCover/unit_info_indicator_parent/";

			BuildingAction("Cover1x1", "button_upgrade");
			Click("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_button");
			Assert.True(WaitUntil(() => cover.IsCoverCreated));
			int coins = player.CurrentSoftCurrency[SoftCurrencyType.Coins];

			BuildingAction("CoverInstitute", "button_enter");
			// Cover1x1, just built, shows none made out of 3. Cover1x2, never built, shows 0/0.
			Assert.Equal("0/3", TextOf(covers + "Cover1x1/covers_count_label"));
			Assert.Equal("0/0", TextOf(covers + "Cover1x2/covers_count_label"));
			Click(covers + "Cover1x1/cover_button");
			// Each cover made costs 30 coins, taken at the click. The cover itself appears on a
			// timer, which the next line waits for.
			Assert.Equal(coins - 30, player.CurrentSoftCurrency[SoftCurrencyType.Coins]);
			Assert.True(WaitUntil(() => cover.GetCreatedCoversCount() == 1));

			Click("UIRoot/BuildingScreenCover/skill_tree_parent/skill_level_indicator/skill_a_button");
			Click("UIRoot/BuildingScreenCover/change_skill_button");
			// Learning the cover skill raises the cover's maximum health to 120 once it has taken
			// effect.
			Assert.True(WaitUntil(() => cover.CurrentPlayerCoverProperties._MaxHealth == 120));
		}

		[Fact]
		public void Hospital_HealAllForHardCurrencyHealsEveryInjuredSoldier()
		{
			// Two riflemen are seeded as injured, so the heal-all cost is worked out before the
			// screen opens.
			StartBase(("Hospital/BuildingLevel", 1), ("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 2));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;
			int cost = GameData.Get().HospitalDataHandler.CalculateInstantHealAllCostHC();

			BuildingAction("Hospital", "button_enter");
			Assert.NotNull(GameObject.Find("UIRoot/BuildingScreenHospital/heal_all_gui/enable_on_instant_heal_mode"));
			Click("UIRoot/BuildingScreenHospital/heal_all_gui/instant_heal_all_hc_button");

			Assert.Equal(0, GameData.Get().RiflemanDataHandler.InjuredSoldiers);
			// Checking that the cost is above zero makes the balance assertion prove a real
			// deduction.
			Assert.True(cost > 0);
			Assert.Equal(hardCurrency - cost, player.HardCurrency);
		}

		[Fact]
		public void Workshop_UpgradesTheSelectedEmplacement()
		{
			// The machine-gun turret, the first of the list, built: its next level is paid and takes its time.
			StartBase(("Workshop/BuildingLevel", 1), ("Emplacement/TurretMachinegun/Level", 1));
			// The first entry of the workshop's emplacement list is the machine-gun turret, seeded
			// at level 1.
			EmplacementDataHandlerBase firstEmplacement = GameData.Get().WorkshopBuildingDataHandler.EmplacementList[0];
			Assert.Same(GameData.Get().TurretMachinegunDataHandler, firstEmplacement);
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int coins = player.Coins;

			BuildingAction("Workshop", "button_enter");
			Assert.True(BuildingScreenWorkshop.Get().IsOpenedOrOpening);
			// The upgrade button works on the selected emplacement. Since nothing has been
			// clicked, that is the first one in the list.
			Click("UIRoot/BuildingScreenWorkshop/upgrade_emplacement_button");
			Assert.True(GameData.Get().WorkshopBuildingDataHandler.IsEmplacementUpgrading());
			// Moving from level 1 to 2 costs 300 coins.
			Assert.Equal(coins - 300, player.Coins);

			// After the timer the level is 2, in the handler, in the save and on its row label.
			Assert.True(WaitUntil(() => firstEmplacement.CurrentLevel == 2));
			Assert.Equal(2, GameSaveController.Get().GetInt("Emplacement/TurretMachinegun/Level", 0));
			Assert.Equal("2", TextOf("UIRoot/BuildingScreenWorkshop/emplacement_indicator_parent/TurretMachinegun/emplacement_level_label"));
		}

		[Fact]
		public void Workshop_SelectedPanelShowsTheSelectedEmplacementsOwnLevel()
		{
			StartBase(("Workshop/BuildingLevel", 1), ("Emplacement/TurretMachinegun/Level", 1));
			string workshop = "UIRoot/BuildingScreenWorkshop/";

			BuildingAction("Workshop", "button_enter");
			// Selecting the mortar shows its own level (0, unbuilt) in the selected panel. The
			// machine-gun row keeps showing 1.
			Click(workshop + "emplacement_indicator_parent/TurretMortar/select_button");

			Assert.Equal("0", TextOf(workshop + "selected_emplacement_content/selected_emplacement_level_label"));
			Assert.Equal("1", TextOf(workshop + "emplacement_indicator_parent/TurretMachinegun/emplacement_level_label"));
		}

		[Fact]
		public void Scrapyard_SendsAScoutAndCollectsTheRewardsWhenItIsBack()
		{
			StartBase(("Scrapyard/BuildingLevel", 1));
			ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			// With the 1 000 coins of a fresh save, spending 500 and later collecting 150 ends at
			// 650. That is below a thousand, so a plain ToString matches the status bar label at
			// the end.
			player.SpendCoins(500);
			int coins = player.Coins, scrap = player.Resources;

			BuildingAction("Scrapyard", "button_enter");
			// The first click on the mission button sends the scout. At level 1 the scrapyard has
			// one scout, so none are left.
			Click("UIRoot/BuildingScreenScrapyard/scout_mission_0/mission_button");
			Assert.Equal(0, scrapyard.AvailableScoutsCount);

			Assert.True(WaitUntil(() => scrapyard.CanCollectRewardsFromMission(0)));
			// Once the mission can be collected, the same button collects its rewards and frees
			// both the scout and the slot.
			Click("UIRoot/BuildingScreenScrapyard/scout_mission_0/mission_button");

			Assert.Equal(1, scrapyard.AvailableScoutsCount);
			Assert.False(scrapyard.IsOngoingScoutMissionOnSlot(0));
			int collectedCoins = player.Coins;
			// The mission gives 150 coins and 60 scrap.
			Assert.Equal(coins + 150, collectedCoins);
			Assert.Equal(scrap + 60, player.Resources);

			// The coins fly to the status bar, which shows the new total once they have landed.
			Assert.True(WaitUntil(() => !GainedCurrencyAnimScreen.Get().IsOpenedOrOpening));
			Assert.Equal(collectedCoins.ToString(), TextOf("UIRoot/PlayerStatusBarScreen/soft_currency_indicator/currency_value_indicator/value_label"));
		}

		[Fact]
		public void Settings_OpensOnItsMainPageAndGoesToEachPage()
		{
			StartBase();

			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_settings_screen_button");
			// The settings screen always opens on its main page.
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageMain>().IsOpened);


			// Every page is a "settings_page"; a path from the page finds the one that is open.
			Click("settings_page/credits_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageCredits>().IsOpened);
			// The back button returns to the main page, where the accounts button is found.
			Click("UIRoot/SettingsScreen/back_button");
			Click("settings_page/accounts_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageAccount>().IsOpened);
			// From the account page, link device and then new device lead to the page for entering
			// a link code.
			Click("settings_page/link_device_button");
			Click("settings_page/new_device_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageEnterLinkCode>().IsOpened);
		}

		[Fact]
		public void TechTree_OpensOnceWithTheBasesBuildings()
		{
			StartBase();

			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_tech_tree_screen_button");
			Assert.True(WaitUntil(() => TechTreeScreen.Get().IsLoadedAndOpenedOrOpening()));
			// The second click comes while the tech tree is already loaded and open. The half
			// second of frames lets any second load show up before the test counts screens.
			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_tech_tree_screen_button");
			Engine.Run(0.5f);

			Assert.Single(UnityEngine.Object.FindObjectsOfType<TechTreeScreen>());
			// The tree holds one building item per building in the base scene.
			Assert.Equal(UnityEngine.Object.FindObjectsOfType<MilitaryBaseBuildingBase>().Length,
				TechTreeScreen.Get().GetLoaded().GetComponentsInChildren<TechTreeBuildingItem>().Length);
		}

		[Fact]
		public void TechTree_DrawsTheItemsOfHigherLevelsLocked()
		{
			StartBase();

			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_tech_tree_screen_button");
			Assert.True(WaitUntil(() => TechTreeScreen.Get().IsLoadedAndOpenedOrOpening()));

			GameObject items = TechTreeScreen.Get().GetLoaded().gameObject;
			Text levelTwoGems = items.GetComponentInChildren<TechTreeHardCurrencyItem>().transform.Find("description_text").GetComponent<Text>();
			Text levelOneBuilding = items.GetComponentInChildren<TechTreeBuildingItem>().transform.Find("description_text").GetComponent<Text>();
			// Locked items are drawn at half alpha and unlocked ones fully opaque. The floats are
			// compared exactly.
			Assert.Equal(0.5f, levelTwoGems.color.a);
			Assert.Equal(1f, levelOneBuilding.color.a);
		}

		[Fact]
		public void Tutorial_FirstVisitRunsItsStepsOnce()
		{
			// A counter of 0 marks the first visit, so the base's tutorial starts.
			StartBase(("tutorial_military_base_inits", 0));
			// The tutorial object is found while still active, because FindObjectOfType skips
			// inactive objects and the tutorial deactivates itself when it ends.
			GameObject tutorial = UnityEngine.Object.FindObjectOfType<TutorialFlowControllerMilitaryBase>().gameObject;

			Assert.True(WaitUntil(() => TechTreeScreen.Get().IsLoadedAndOpenedOrOpening()));
			Assert.True(TutorialFlowController.TutorialRunning);
			TechTreeScreen.Get().GetLoaded().CloseScreen();
			// One frame after the tech tree closes, the tutorial has finished, deactivated itself
			// and stored 2 in the counter, so it does not run again.
			Engine.Step();

			Assert.False(TutorialFlowController.TutorialRunning);
			Assert.False(tutorial.activeSelf);
			Assert.Equal(2, GameSaveController.Get().GetInt("tutorial_military_base_inits", 0));
		}
	}
}
