using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The military base through its buildings and screens as the base scene joins them (built here as the host's base
	/// scene builds them, on scene 1's save and timer pump): a click on a building opens its actions, whose buttons open
	/// the info, upgrade and building screens; the settings pages, the tech tree, the status bar and the first tutorial.
	/// The game data timers run on the real clock, so the tests that wait for one run frames while real time passes.
	/// </summary>
	public class BaseTests : IDisposable
	{
		private readonly string _SaveFolder = Path.Combine(Path.GetTempPath(), "base-tests-" + Guid.NewGuid().ToString("N"));
		private Transform _UIRoot;
		private Transform _Templates;

		public BaseTests()
		{
			Engine.Reset(_SaveFolder);
		}

		public void Dispose()
		{
			Engine.Reset();
			Directory.Delete(_SaveFolder, true);
		}

		#region The base scene

		//! Scene 1's objects the base rests on, then the base scene's, on a save holding the given buildings' levels.
		private void StartBase(params (string saveKey, int level)[] buildings)
		{
			foreach (var (saveKey, level) in buildings)
				PlayerPrefs.SetString(saveKey, level.ToString());

			foreach (Type type in new[] { typeof(App), typeof(ActionScheduler), typeof(TCSoundManager), typeof(Cloud), typeof(GameSaveController),
				typeof(PlayerDataController), typeof(GameController), typeof(AnalyticsController), typeof(AnalyticsEventSender), typeof(SocialController) })
				new GameObject(type.Name, type);

			_UIRoot = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform;
			_Templates = new GameObject("Templates").transform;
			_Templates.gameObject.SetActive(false);
			new GameObject("ResourceLoader", typeof(ResourceLoader));
			GameObject loader = Screen("ScreenLoader");
			SetField(loader.AddComponent<ScreenLoader>(), "_ScreenReferences", Resources.Load<ScreenReferences>("ScreenReferences"));
			Type parentType = typeof(ScreenParentManager).GetNestedType("ScreenParent", BindingFlags.NonPublic);
			object parent = Activator.CreateInstance(parentType);
			parentType.GetField("_Name").SetValue(parent, "");
			parentType.GetField("_Parent").SetValue(parent, _UIRoot);
			((System.Collections.IList)GetField(loader.GetComponent<ScreenParentManager>(), "_ScreenParents")).Add(parent);
			loader.SetActive(true);
			foreach (Type screen in new[] { typeof(OperationWaitingScreen), typeof(MessageBoxScreen), typeof(FadeScreen), typeof(GamePurchaseMessageBoxScreen), typeof(IntelligenceScreen) })
				Wake(Screen(screen.Name), screen);

			foreach (Type type in new[] { typeof(MilitaryBaseController), typeof(GroundUICollider), typeof(GamePurchaseManager), typeof(GenericTimeFormatter),
				typeof(BuildingUpgradeUnlockIndicatorsConfiguration) })
				new GameObject(type.Name, type);
			GameObject icons = new GameObject("CurrencyIconsUIConfiguration");
			icons.SetActive(false);
			CurrencyIconsUIConfiguration iconsConfiguration = icons.AddComponent<CurrencyIconsUIConfiguration>();
			SetField(iconsConfiguration, "_HardCurrencyIconPrefab", Template<RectTransform>());
			RectTransformArrayWrapper softCurrencyIcons = new RectTransformArrayWrapper();
			SetField(softCurrencyIcons, "_Array", new[] { Template<RectTransform>(), Template<RectTransform>() });
			SetField(iconsConfiguration, "_SoftCurrencyIconPrefabs", softCurrencyIcons);
			icons.SetActive(true);

			GameObject statusBar = Screen("PlayerStatusBarScreen");
			CurrencyIndicator(statusBar.transform, typeof(CurrentHardCurrencyIndicatorUI), "hard_currency_indicator");
			CurrencyIndicator(statusBar.transform, typeof(CurrentSoftCurrencyIndicatorUI), "soft_currency_indicator");
			SetField(CurrencyIndicator(statusBar.transform, typeof(CurrentResourcesIndicatorUI), "soft_currency_indicator"), "_SoftCurrencyType", SoftCurrencyType.Resources);
			Wake(statusBar, typeof(PlayerStatusBarScreen));

			GameObject gainedCurrency = Screen("GainedCurrencyAnimScreen");
			Part("indicators_parent", gainedCurrency.transform);
			GainedCurrencyAnimScreen gainedCurrencyScreen = gainedCurrency.AddComponent<GainedCurrencyAnimScreen>();
			Type handlerType = typeof(GainedCurrencyAnimScreen).GetNestedType("CurrencyIndicatorsHandler", BindingFlags.NonPublic);
			SetField(GetField(gainedCurrencyScreen, "_HardCurrencyIndicatorsHandler"), "_IndicatorPrefab", CurrencyIcon());
			Array softHandlers = Array.CreateInstance(handlerType, SoftCurrency.Count);
			for (int i = 0; i < SoftCurrency.Count; ++i)
			{
				softHandlers.SetValue(Activator.CreateInstance(handlerType, true), i);
				SetField(softHandlers.GetValue(i), "_IndicatorPrefab", CurrencyIcon());
			}
			SetField(GetField(gainedCurrencyScreen, "_SoftCurrencyIndicatorsHandler"), "_Array", softHandlers);
			Wake(gainedCurrency, null);

			GameObject actionButtons = Screen("MilitaryBaseActionButtonsScreen");
			Part("open_tech_tree_screen_button", actionButtons.transform, typeof(Button));
			Part("open_settings_screen_button", actionButtons.transform, typeof(Button));
			actionButtons.AddComponent<OpenTechTreeScreenButton>();
			actionButtons.AddComponent<OpenSettingsScreenButton>();
			Wake(actionButtons, typeof(MilitaryBaseActionButtonsScreen));

			GameObject actions = Screen("MilitaryBaseBuildingActions");
			Part("button_enter", actions.transform, typeof(Button));
			Part("button_info", actions.transform, typeof(Button));
			Part("button_upgrade_text", Part("button_upgrade", actions.transform, typeof(Button)).transform, typeof(Text));
			Wake(actions, typeof(MilitaryBaseBuildingActions));

			GameObject popup = Screen("SimpleMessagePopup");
			SetField(popup.AddComponent<SimpleMessagePopup>(), "_MessagePrefab", Template<SimpleMessagePopupMessage>());
			Wake(popup, null);

			GameObject upgrade = Screen("MilitaryBaseUpgradeBuildingScreen");
			SetField(upgrade.AddComponent<UpgradedBuildingPropertiesGUI>(), "_PropertyPrefab", Template<MilitaryBaseBuildingUpgradePropertyGUI>());
			SetField(upgrade.AddComponent<CurrencyValuesGUI>(), "_CurrencyIndicatorPrefab", Template<IntegerValueIndicatorWithStatusAndIconUI>());
			Wake(upgrade, typeof(MilitaryBaseUpgradeBuildingScreen));

			GameObject info = Screen("MilitaryBaseBuildingInfoScreen");
			info.AddComponent<MilitaryBaseBuildingInfoSoldier>();
			info.AddComponent<MilitaryBaseBuildingInfoCover>();
			SetField(info.AddComponent<MilitaryBaseBuildingInfoNonUnit>(), "_PropertyPrefab", Template<MilitaryBaseBuildingPropertyGUI>());
			Wake(info, typeof(MilitaryBaseBuildingInfoScreen));

			GameObject rifleman = Screen("BuildingScreenRiffleman");
			rifleman.AddComponent<BuildingScreenRiffleman>();
			SkillLevelDataIndicatorUI levelIndicator = Template<SkillLevelDataIndicatorUI>();
			foreach (string skill in new[] { "skill_a_button", "skill_b_button" })
			{
				GameObject skillButton = Part(skill, levelIndicator.transform, typeof(RectTransform), typeof(Button), typeof(Animator));
				SetField(skillButton.AddComponent<BuildingScreenSkillButton>(), "_SkillIcon", Part("skill_icon", skillButton.transform, typeof(Image)).GetComponent<Image>());
			}
			SoldierBuildingScreenSkillTreeUI skillTree = rifleman.AddComponent<SoldierBuildingScreenSkillTreeUI>();
			SetField(skillTree, "_SkillLevelDataIndicatorUIPrefab", levelIndicator);
			SetField(skillTree, "_SkillBetweenLevelIndicatorPrefab", Template<SkillBetweenLevelIndicatorUI>());
			Wake(rifleman, null);

			GameObject workshop = Screen("BuildingScreenWorkshop");
			workshop.AddComponent<BuildingScreenWorkshop>();
			SetField(workshop.AddComponent<BuildingScreenWorkshopEmplacementIndicators>(), "_IndicatorPrefab", Template<EmplacementIndicator>());
			Wake(workshop, null);

			GameObject scrapyard = Screen("BuildingScreenScrapyard");
			scrapyard.AddComponent<BuildingScreenScrapyard>();
			var rewardIcons = new System.Collections.Generic.List<ScrapyardMissionRewardIconsConfig.RewardIcon>();
			foreach (ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType in Enum.GetValues(typeof(ScrapyardBuildingDataHandler.ScoutMissionRewardType)))
				rewardIcons.Add(new ScrapyardMissionRewardIconsConfig.RewardIcon { _RewardType = rewardType, _Icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) });
			SetField(scrapyard.AddComponent<ScrapyardMissionRewardIconsConfig>(), "_RewardIcons", rewardIcons);
			scrapyard.AddComponent<BuildingScreenScrapyardSelectedMissionIndicator>();
			MissionDataGui("selected_mission_data_gui", scrapyard.transform);
			GameObject missionIndicator = Part("scout_mission_0", scrapyard.transform);
			MissionDataGui("mission_data_gui", missionIndicator.transform);
			missionIndicator.AddComponent<BuildingScreenScrapyardMissionIndicator>();
			Wake(scrapyard, null);

			GameObject hospital = Screen("BuildingScreenHospital");
			hospital.AddComponent<BuildingScreenHospital>();
			SetField(hospital.AddComponent<BuildingScreenHospitalUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenHospitalUnitInfoIndicator>());
			GameObject healAll = Part("heal_all_gui", hospital.transform);
			Part("instant_heal_all_hc_button", healAll.transform, typeof(Button));
			Part("enable_on_instant_heal_mode", healAll.transform);
			healAll.AddComponent<BuildingScreenHospitalHealAllGui>();
			Wake(hospital, null);

			GameObject cover = Screen("BuildingScreenCover");
			SetField(cover.AddComponent<BuildingScreenCover>(), "_CoverDataHandler", GameData.Get().Cover1x1DataHandler);
			SetField(cover.AddComponent<BuildingScreenCoverUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenCoverUnitInfoIndicator>());
			Wake(cover, null);

			Wake(Screen("BuildingScreenArsenal"), typeof(BuildingScreenArsenal));
			Wake(Screen("BuildingScreenCommander"), typeof(BuildingScreenCommander));

			GameObject headquarters = Screen("BuildingScreenHeadquarters");
			SetField(headquarters.AddComponent<BuildingScreenHeadquarters>(), "_MissionIndicatorPrefab", Template<BuildingScreenHeadquartersMissionIndicator>());
			Transform pages = Part("missions_scroll", headquarters.transform, typeof(RectTransform), typeof(PagingScrollRect)).transform;
			foreach (MissionConfigurationSet missionSet in GameData.Get().MissionDatabaseHandler._MissionSets)
			{
				GameObject page = Part(missionSet._MissionSetID, pages);
				SetField(page.AddComponent<BuildingScreenHeadquartersMissionSet>(), "_MissionSetReference", MissionSet(missionSet));
				foreach (MissionConfiguration mission in missionSet._MissionConfigurationList)
				{
					MissionReference missionReference = new MissionReference();
					SetField(missionReference, "_MissionSet", MissionSet(missionSet));
					SetField(missionReference, "_MissionID", mission.MissionID);
					SetField(Part(mission.MissionID, page.transform).AddComponent<BuildingScreenHeadquartersMissionIndicatorRoot>(), "_MissionDataReference", missionReference);
				}
			}
			Wake(headquarters, null);

			GameObject settings = Screen("SettingsScreen");
			foreach (Type page in new[] { typeof(SettingsScreenPageMain), typeof(SettingsScreenPageAccount), typeof(SettingsScreenPageLinkDeviceSelectDataSource),
				typeof(SettingsScreenPageLinkDeviceSelectType), typeof(SettingsScreenPageDisplayLinkCode), typeof(SettingsScreenPageEnterLinkCode),
				typeof(SettingsScreenPageMessage), typeof(SettingsScreenPageCredits) })
				Part("settings_page", settings.transform).AddComponent(page);
			Wake(settings, typeof(SettingsScreen));

			Transform buildingsParent = new GameObject("MilitaryBaseBuildings", typeof(MilitaryBaseBuildings)).transform;
			MilitaryBaseController.Get().Buildings = buildingsParent.GetComponent<MilitaryBaseBuildings>();
			foreach (Type building in new[] { typeof(MilitaryBaseBuildingHeadquarters), typeof(MilitaryBaseBuildingCommander), typeof(MilitaryBaseBuildingArsenal),
				typeof(MilitaryBaseBuildingRifleman), typeof(MilitaryBaseBuildingHospital), typeof(MilitaryBaseBuildingCoverInstitute), typeof(MilitaryBaseBuildingWorkshop),
				typeof(MilitaryBaseBuildingScrapyard) })
			{
				GameObject buildingObject = Part(building.Name.Substring("MilitaryBaseBuilding".Length), buildingsParent);
				buildingObject.SetActive(false);
				SetField(buildingObject.AddComponent(building), "_LevelLabel", Part("label", buildingObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
				buildingObject.SetActive(true);
			}

			Engine.Step();
			PlayerStatusBarScreen.Get().OpenScreen();
			MilitaryBaseActionButtonsScreen.Get().OpenScreen();
			Engine.Step();
		}

		private Component CurrencyIndicator(Transform statusBar, Type indicator, string id)
		{
			GameObject indicatorObject = Part(id, statusBar, typeof(RectTransform), indicator);
			GameObject valueObject = Part("currency_value_indicator", indicatorObject.transform);
			valueObject.SetActive(false);
			StatusBarIntegerValueIndicatorUI value = valueObject.AddComponent<StatusBarIntegerValueIndicatorUI>();
			SetField(GetField(value, "_GuiObjects"), "_ValueLabel", Part("value_label", valueObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			valueObject.SetActive(true);
			return indicatorObject.GetComponent(indicator);
		}

		//! A flying currency icon's template: its animator, transitions and flight clip.
		private GainedCurrencyAnimIndicator CurrencyIcon()
		{
			GainedCurrencyAnimIndicator icon = Template<GainedCurrencyAnimIndicator>();
			Part("animator", icon.transform, typeof(Animator));
			Part("scale_transition", icon.transform, typeof(ScaleTransition));
			Part("position_transition", icon.transform, typeof(CombinedRectScreenTransition));
			icon.gameObject.AddComponent<FlightClip>();
			return icon;
		}

		//! The icon's flight clip as the scene holds it (no length): it ends once played and sends its end event to the icon.
		private class FlightClip : MonoBehaviour
		{
			private void Update()
			{
				if (transform.Find("animator").GetComponent<Animator>().GetBool("animate_main"))
					GetComponent<GainedCurrencyAnimIndicator>().Animator_FinishAnimation();
			}
		}

		//! A scout mission's panel with its reward indicators, copied from a template.
		private void MissionDataGui(string id, Transform parent)
		{
			GameObject missionData = Part(id, parent, typeof(RectTransform), typeof(ScrapyardScoutMissionDataGui));
			GameObject rewards = Part("mission_reward_indicators", missionData.transform);
			Part("mission_reward_indicators_parent", rewards.transform);
			SetField(rewards.AddComponent<ScrapyardScoutMissionRewardIndicators>(), "_RewardIndicatorPrefab", Template<ScrapyardScoutMissionRewardIndicator>());
		}

		private static MissionSetReference MissionSet(MissionConfigurationSet missionSet)
		{
			MissionSetReference reference = new MissionSetReference();
			SetField(reference, "_MissionSetID", missionSet._MissionSetID);
			return reference;
		}

		private static object GetField(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null) return field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		private static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null) { field.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		//! A part under its parent; its components wake there, as in the scene file.
		private static GameObject Part(string name, Transform parent, params Type[] components)
		{
			GameObject part = new GameObject(name, typeof(RectTransform));
			part.transform.SetParent(parent, false);
			foreach (Type component in components)
				if (component != typeof(RectTransform))
					part.AddComponent(component);
			return part;
		}

		//! An inactive screen object, for its parts and settings to be set before it wakes.
		private GameObject Screen(string name)
		{
			GameObject screen = Part(name, _UIRoot);
			screen.SetActive(false);
			return screen;
		}

		private static void Wake(GameObject screen, Type component)
		{
			if (component != null) screen.AddComponent(component);
			screen.SetActive(true);
		}

		private T Template<T>() where T : Component
		{
			return Part(typeof(T).Name, _Templates, typeof(T)).GetComponent<T>();
		}

		#endregion

		#region Helpers

		//! Runs frames until the condition holds; the game data timers run on the real clock (the server time).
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

		private static void Click(string path)
		{
			GameObject target = GameObject.Find(path);
			Assert.True(target != null, "no active object " + path);
			Engine.Click(target);
			Engine.Step();
		}

		private static string TextOf(string path)
		{
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		//! A click on the building, then on one of its action buttons.
		private static void BuildingAction(string building, string button)
		{
			Click("MilitaryBaseBuildings/" + building);
			Click("UIRoot/MilitaryBaseBuildingActions/" + button);
		}

		#endregion

		[Fact]
		public void Building_ClickShowsItsActions_BuildUntilBuilt()
		{
			StartBase(("Headquarters/BuildingLevel", 1));

			Click("MilitaryBaseBuildings/Rifleman");
			Assert.Same(MilitaryBaseBuildingRifleman.Get(), MilitaryBaseBuildingBase.CurrentlyActiveBuilding);
			Assert.Null(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_enter"));
			Assert.Equal("Build", TextOf("UIRoot/MilitaryBaseBuildingActions/button_upgrade/button_upgrade_text"));

			Click("MilitaryBaseBuildings/Headquarters");
			Assert.NotNull(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_enter"));
			Assert.Equal("Upgrade", TextOf("UIRoot/MilitaryBaseBuildingActions/button_upgrade/button_upgrade_text"));
		}

		[Fact]
		public void Building_LockedByCommanderLevel_WarnsAndOffersNoUpgrade()
		{
			StartBase();
			GameData.Get().HospitalDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel = 5;

			Click("MilitaryBaseBuildings/Hospital");

			Assert.True(SimpleMessagePopup.Get().IsOpenedOrOpening);
			Assert.True(MilitaryBaseBuildingActions.Get().IsOpenedOrOpening);
			Assert.Null(GameObject.Find("UIRoot/MilitaryBaseBuildingActions/button_upgrade"));
		}

		[Fact]
		public void InfoButton_OpensTheBuildingsInfo()
		{
			StartBase();

			BuildingAction("Workshop", "button_info");

			Assert.True(MilitaryBaseBuildingInfoScreen.Get().IsOpenedOrOpening);
			Assert.Equal(GameData.Get().WorkshopBuildingDataHandler.BuildingName, TextOf("UIRoot/MilitaryBaseBuildingInfoScreen/building_name_text"));
		}

		[Fact]
		public void UpgradeButton_BuildsTheBuildingToTheNextLevelAndSavesIt()
		{
			StartBase();
			RiflemanBuildingDataHandler rifleman = GameData.Get().RiflemanBuildingDataHandler;
			int coins = GameData.Get().PlayerDataHandler.CurrentSoftCurrency[SoftCurrencyType.Coins];

			BuildingAction("Rifleman", "button_upgrade");
			Assert.True(MilitaryBaseUpgradeBuildingScreen.Get().IsOpenedOrOpening);
			Click("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_button");

			Assert.True(rifleman.IsUpgrading);
			Assert.False(MilitaryBaseUpgradeBuildingScreen.Get().IsOpenedOrOpening);
			Assert.Equal(coins - 200, GameData.Get().PlayerDataHandler.CurrentSoftCurrency[SoftCurrencyType.Coins]);

			Assert.True(RunUntil(() => rifleman.BuildingLevel == 1));
			Assert.Equal(1, GameSaveController.Get().GetInt(rifleman.BuildingLevelSaveKey, 0));
			Assert.Equal(rifleman.BuildingName + " 1", TextOf("MilitaryBaseBuildings/Rifleman/label"));
		}

		[Fact]
		public void StatusBar_ShowsTheCoinsLeftAfterAPurchase()
		{
			StartBase();
			string coinsLabel = "UIRoot/PlayerStatusBarScreen/soft_currency_indicator/currency_value_indicator/value_label";
			Assert.Equal("1 000", TextOf(coinsLabel));

			BuildingAction("Rifleman", "button_upgrade");
			Click("UIRoot/MilitaryBaseUpgradeBuildingScreen/upgrade_button");

			Assert.Equal("800", TextOf(coinsLabel));
		}

		[Fact]
		public void SoldierBuilding_EnterOpensItsScreenWithItsSkillTree()
		{
			StartBase(("Rifleman/BuildingLevel", 1));

			BuildingAction("Rifleman", "button_enter");

			Assert.True(BuildingScreenRiffleman.Get().IsOpenedOrOpening);
			Assert.Equal(GameData.Get().RiflemanDataHandler.SoldierName, TextOf("UIRoot/BuildingScreenRiffleman/unit_name_text"));
			Assert.NotEmpty(GameObject.Find("UIRoot/BuildingScreenRiffleman/skill_tree_parent").GetComponentsInChildren<SkillLevelDataIndicatorUI>());
		}

		[Fact]
		public void Hospital_EnterOpensItsScreenWithAnIndicatorPerSoldierType()
		{
			StartBase(("Hospital/BuildingLevel", 1));

			BuildingAction("Hospital", "button_enter");

			Assert.True(BuildingScreenHospital.Get().IsOpenedOrOpening);
			BuildingScreenHospitalUnitInfoIndicator[] indicators = GameObject.Find("UIRoot/BuildingScreenHospital/unit_info_indicator_parent").GetComponentsInChildren<BuildingScreenHospitalUnitInfoIndicator>();
			Assert.Equal(GameData.Get().GetSoldierDataHandlersCount(), indicators.Length);
			Assert.All(indicators, indicator => Assert.Same(BuildingScreenHospital.Get(), indicator.GetComponent<BuildingScreenHospitalSoldierIndicator>().ParentScreen));
		}

		[Fact]
		public void Hospital_HealAllForHardCurrencyHealsEveryInjuredSoldier()
		{
			StartBase(("Hospital/BuildingLevel", 1), ("Rifleman/BuildingLevel", 1), ("Rifleman/InjuredSoldiers", 2));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;
			int cost = GameData.Get().HospitalDataHandler.CalculateInstantHealAllCostHC();

			BuildingAction("Hospital", "button_enter");
			Assert.NotNull(GameObject.Find("UIRoot/BuildingScreenHospital/heal_all_gui/enable_on_instant_heal_mode"));
			Click("UIRoot/BuildingScreenHospital/heal_all_gui/instant_heal_all_hc_button");

			Assert.Equal(0, GameData.Get().RiflemanDataHandler.InjuredSoldiers);
			Assert.True(cost > 0);
			Assert.Equal(hardCurrency - cost, player.HardCurrency);
		}

		[Fact]
		public void CoverInstitute_EnterOpensTheCoverScreenOfThatBuilding()
		{
			StartBase(("CoverInstitute/BuildingLevel", 1));

			BuildingAction("CoverInstitute", "button_enter");

			Assert.True(BuildingScreenCover.Get().IsOpenedOrOpening);
			Assert.IsType<MilitaryBaseBuildingCoverInstitute>(BuildingScreenCover.Get().MilitaryBaseBuilding);
		}

		[Fact]
		public void Workshop_UpgradesTheSelectedEmplacement()
		{
			StartBase(("Workshop/BuildingLevel", 1));
			EmplacementDataHandlerBase firstEmplacement = GameData.Get().WorkshopBuildingDataHandler.EmplacementList[0];

			int level = firstEmplacement.CurrentLevel;

			BuildingAction("Workshop", "button_enter");
			Assert.True(BuildingScreenWorkshop.Get().IsOpenedOrOpening);
			Click("UIRoot/BuildingScreenWorkshop/upgrade_emplacement_button");

			Assert.True(RunUntil(() => firstEmplacement.CurrentLevel == level + 1));
			Assert.Equal((level + 1).ToString(), TextOf("UIRoot/BuildingScreenWorkshop/emplacement_indicator_parent/" + firstEmplacement.GameDataTypeID + "/emplacement_level_label"));
		}

		[Fact]
		public void ArsenalAndCommander_EnterOpensTheirScreens()
		{
			StartBase(("Arsenal/BuildingLevel", 1), ("Commander/BuildingLevel", 1));

			BuildingAction("Arsenal", "button_enter");
			Assert.True(BuildingScreenArsenal.Get().IsOpenedOrOpening);
			BuildingAction("Commander", "button_enter");
			Assert.True(BuildingScreenCommander.Get().IsOpenedOrOpening);
		}

		[Fact]
		public void Scrapyard_SendsAScoutAndCollectsTheRewardsWhenItIsBack()
		{
			StartBase(("Scrapyard/BuildingLevel", 1));
			ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
			int coins = GameData.Get().PlayerDataHandler.CurrentSoftCurrency[SoftCurrencyType.Coins];
			GameData.Get().PlayerDataHandler.SpendCoins(500);

			BuildingAction("Scrapyard", "button_enter");
			Click("UIRoot/BuildingScreenScrapyard/scout_mission_0/mission_button");
			Assert.Equal(0, scrapyard.AvailableScoutsCount);

			Assert.True(RunUntil(() => scrapyard.CanCollectRewardsFromMission(0)));
			Click("UIRoot/BuildingScreenScrapyard/scout_mission_0/mission_button");

			Assert.Equal(1, scrapyard.AvailableScoutsCount);
			int collectedCoins = GameData.Get().PlayerDataHandler.CurrentSoftCurrency[SoftCurrencyType.Coins];
			Assert.True(collectedCoins > coins - 500);

			// The coins fly to the status bar, which shows the new total once they have landed.
			Assert.True(RunUntil(() => !GainedCurrencyAnimScreen.Get().IsOpenedOrOpening));
			Assert.Equal(collectedCoins.ToString(), TextOf("UIRoot/PlayerStatusBarScreen/soft_currency_indicator/currency_value_indicator/value_label"));
		}

		[Fact]
		public void Headquarters_ShowsTheMissionsOfItsSets()
		{
			StartBase(("Headquarters/BuildingLevel", 1));

			BuildingAction("Headquarters", "button_enter");

			Assert.True(BuildingScreenHeadquarters.Get().IsOpenedOrOpening);
			Assert.Equal(GameData.Get().MissionDatabaseHandler._MissionSets[0]._MissionConfigurationList.Count,
				GameObject.Find("UIRoot/BuildingScreenHeadquarters/missions_scroll").GetComponentsInChildren<BuildingScreenHeadquartersMissionIndicator>().Length);
		}

		[Fact]
		public void Settings_OpensOnItsMainPageAndGoesToEachPage()
		{
			StartBase();

			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_settings_screen_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageMain>().IsOpened);


			// Every page is a "settings_page"; a path from the page finds the one that is open.
			Click("settings_page/credits_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageCredits>().IsOpened);
			Click("UIRoot/SettingsScreen/back_button");
			Click("settings_page/accounts_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageAccount>().IsOpened);
			Click("settings_page/link_device_button");
			Click("settings_page/new_device_button");
			Assert.True(SettingsScreen.Get().GetPage<SettingsScreenPageEnterLinkCode>().IsOpened);
		}

		[Fact]
		public void TechTree_OpensOnceWithTheBasesBuildings()
		{
			StartBase();

			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_tech_tree_screen_button");
			Assert.True(RunUntil(() => TechTreeScreen.Get().IsLoadedAndOpenedOrOpening()));
			Click("UIRoot/MilitaryBaseActionButtonsScreen/open_tech_tree_screen_button");
			Engine.Run(0.5f);

			Assert.Single(UnityEngine.Object.FindObjectsOfType<TechTreeScreen>());
			Assert.Equal(UnityEngine.Object.FindObjectsOfType<MilitaryBaseBuildingBase>().Length,
				TechTreeScreen.Get().GetLoaded().GetComponentsInChildren<TechTreeBuildingItem>().Length);
		}

		[Fact]
		public void Tutorial_FirstVisitRunsItsStepsOnce()
		{
			StartBase();
			GameObject tutorial = new GameObject("TutorialMilitaryBase");
			tutorial.SetActive(false);
			tutorial.AddComponent<TutorialFlowControllerMilitaryBase>();
			GameObject step = Part("step_open_tech_tree", tutorial.transform);
			step.SetActive(false);
			SetField(step.AddComponent<TutorialActionOpenScreen>(), "_UIScreenTypeName", "TechTreeScreen");
			tutorial.SetActive(true);

			Assert.True(RunUntil(() => TechTreeScreen.Get().IsLoadedAndOpenedOrOpening()));
			Assert.True(TutorialFlowController.TutorialRunning);
			TechTreeScreen.Get().GetLoaded().CloseScreen();
			Engine.Step();

			Assert.False(TutorialFlowController.TutorialRunning);
			Assert.False(tutorial.activeSelf);
			Assert.Equal(2, GameSaveController.Get().GetInt("tutorial_military_base_inits", 0));
		}
	}
}
