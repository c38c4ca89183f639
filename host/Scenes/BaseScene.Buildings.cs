// Base scene, buildings part: the military base as the game lays it out - its controller, camera and ground, one
// building object per building (under MilitaryBaseBuildings, each with its name and level label), the shared actions
// panel of the buildings (button_enter / button_info / button_upgrade), the HUD (status bar, action buttons), the
// purchase manager with its message box, the screens the buildings open, the settings screen with its pages, and the
// first tutorial. Parts a screen looks up by ID and that are not made here are created blank by the lookup; list items
// are copied from the inactive templates made here (the prefabs of the scene file).
using System;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static Transform _UIRoot;
		static Transform _Templates;

		static partial void AddBuildings()
		{
			_UIRoot = GameObject.Find("UIRoot").transform;

			SceneUtil.Create("MilitaryBaseController", null, typeof(MilitaryBaseController));
			SceneUtil.Create("GroundUICollider", null, typeof(GroundUICollider));
			SceneUtil.Create("MilitaryBaseCamera", null, typeof(Camera), typeof(MilitaryBaseCameraController)).GetComponent<Camera>().orthographic = true;
			SceneUtil.Create("GamePurchaseManager", null, typeof(GamePurchaseManager));
			SceneUtil.Create("GenericTimeFormatter", null, typeof(GenericTimeFormatter));
			SceneUtil.Create("BuildingUpgradeUnlockIndicatorsConfiguration", null, typeof(BuildingUpgradeUnlockIndicatorsConfiguration));
			AddCurrencyIcons();

			AddHud();
			AddBuildingScreens();
			AddSettingsScreen();
			AddBuildingObjects();
			AddTutorials();

			// The scene is saved with the base's HUD open.
			SceneUtil.Create("OpenedScreens", null, typeof(OpenedOnStart)).GetComponent<OpenedOnStart>()._Screens =
				new ScreenBase[] { _UIRoot.Find("PlayerStatusBarScreen").GetComponent<ScreenBase>(), _UIRoot.Find("MilitaryBaseActionButtonsScreen").GetComponent<ScreenBase>() };
		}

		//! The screens a scene file holds open: they open once the scene's objects have woken.
		class OpenedOnStart : MonoBehaviour
		{
			public ScreenBase[] _Screens;

			void Start()
			{
				foreach (ScreenBase screen in _Screens) screen.OpenScreen();
			}
		}

		//! The icons of the currencies (a blank one each), shown beside prices and in the status bar.
		static void AddCurrencyIcons()
		{
			GameObject icons = SceneUtil.Create("CurrencyIconsUIConfiguration", null);
			icons.SetActive(false);
			CurrencyIconsUIConfiguration configuration = icons.AddComponent<CurrencyIconsUIConfiguration>();
			SceneUtil.Set(configuration, "_HardCurrencyIconPrefab", Template<RectTransform>("hard_currency_icon"));
			RectTransformArrayWrapper softCurrencyIcons = new RectTransformArrayWrapper();
			SceneUtil.Set(softCurrencyIcons, "_Array", new[] { Template<RectTransform>("coins_icon"), Template<RectTransform>("resources_icon") });
			SceneUtil.Set(configuration, "_SoftCurrencyIconPrefabs", softCurrencyIcons);
			icons.SetActive(true);
		}

		//! The status bar, the base's action buttons, the buildings' shared actions panel and the message boxes.
		static void AddHud()
		{
			GameObject statusBar = Screen("PlayerStatusBarScreen");
			Parts(statusBar, ("add_hard_currency_button", typeof(Button)));
			CurrencyIndicator("hard_currency_indicator", statusBar.transform, typeof(CurrentHardCurrencyIndicatorUI));
			CurrencyIndicator("soft_currency_indicator", statusBar.transform, typeof(CurrentSoftCurrencyIndicatorUI));
			SceneUtil.Set(CurrencyIndicator("soft_currency_indicator", statusBar.transform, typeof(CurrentResourcesIndicatorUI)), "_SoftCurrencyType", SoftCurrencyType.Resources);
			Wake(statusBar, typeof(PlayerStatusBarScreen));

			GameObject actionButtons = Screen("MilitaryBaseActionButtonsScreen");
			Part("open_tech_tree_screen_button", actionButtons.transform, typeof(Button));
			Part("open_settings_screen_button", actionButtons.transform, typeof(Button));
			Part("open_intelligence_screen_button", actionButtons.transform, typeof(Button));
			Part("finished_mission_button", actionButtons.transform, typeof(Button));
			Parts(actionButtons, ("finished_missions_text", typeof(Text)));
			actionButtons.AddComponent<OpenTechTreeScreenButton>();
			actionButtons.AddComponent<OpenSettingsScreenButton>();
			actionButtons.AddComponent<OpenIntelligenceScreenButton>();
			actionButtons.AddComponent<FinishedScrapyardMissionButton>();
			Wake(actionButtons, typeof(MilitaryBaseActionButtonsScreen));

			GameObject buildingActions = Screen("MilitaryBaseBuildingActions");
			Part("button_enter", buildingActions.transform, typeof(Button));
			Part("button_info", buildingActions.transform, typeof(Button));
			Part("button_upgrade_text", Part("button_upgrade", buildingActions.transform, typeof(Button)).transform, typeof(Text));
			Wake(buildingActions, typeof(MilitaryBaseBuildingActions));

			GameObject popup = Screen("SimpleMessagePopup");
			SceneUtil.Set(popup.AddComponent<SimpleMessagePopup>(), "_MessagePrefab", Template<SimpleMessagePopupMessage>("message"));
			Wake(popup, null);
			Wake(Screen("GamePurchaseMessageBoxScreen"), typeof(GamePurchaseMessageBoxScreen));
			GameObject intelligence = Screen("IntelligenceScreen");
			Parts(intelligence, ("close_button", typeof(Button)));
			Wake(intelligence, typeof(IntelligenceScreen));
		}

		//! A currency of the status bar: its value label (no animator: the value shows at once).
		static Component CurrencyIndicator(string id, Transform statusBar, Type indicator)
		{
			GameObject indicatorObject = Part(id, statusBar, typeof(RectTransform), indicator);
			Part("currency_icon_parent", indicatorObject.transform);
			GameObject valueObject = Part("currency_value_indicator", indicatorObject.transform);
			valueObject.SetActive(false);
			StatusBarIntegerValueIndicatorUI value = valueObject.AddComponent<StatusBarIntegerValueIndicatorUI>();
			object guiObjects = typeof(StatusBarIntegerValueIndicatorUI).GetField("_GuiObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(value);
			SceneUtil.Set(guiObjects, "_ValueLabel", Part("value_label", valueObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			valueObject.SetActive(true);
			return indicatorObject.GetComponent(indicator);
		}

		//! The upgrade and info screens, and the screen of each building.
		static void AddBuildingScreens()
		{
			GameObject upgrade = Screen("MilitaryBaseUpgradeBuildingScreen");
			Parts(upgrade, ("upgrade_header_text", typeof(Text)), ("building_name", typeof(Text)), ("next_level_label", typeof(Text)),
				("next_level_building_image_gui", typeof(BuildingImageGui)), ("unit_icon_parent", typeof(RectTransform)), ("unit_icon_image", typeof(Image)),
				("cover_type_image", typeof(Image)), ("upgrade_properties_parent", typeof(RectTransform)), ("currency_indicators_parent", typeof(RectTransform)),
				("standard_upgrade_time_label", typeof(Text)), ("upgrade_button", typeof(Button)), ("upgrade_button_label", typeof(Text)),
				("instant_upgrade_button", typeof(Button)), ("instant_upgrade_cost_label", typeof(Text)), ("close_button", typeof(Button)));
			Part("needed_level_indicator", upgrade.transform, typeof(IntegerValueIndicatorWithStatusAndIconUI));
			SceneUtil.Set(upgrade.AddComponent<UpgradedBuildingPropertiesGUI>(), "_PropertyPrefab", Template<MilitaryBaseBuildingUpgradePropertyGUI>("upgrade_property"));
			SceneUtil.Set(upgrade.AddComponent<CurrencyValuesGUI>(), "_CurrencyIndicatorPrefab", Template<IntegerValueIndicatorWithStatusAndIconUI>("currency_indicator"));
			Wake(upgrade, typeof(MilitaryBaseUpgradeBuildingScreen));

			GameObject info = Screen("MilitaryBaseBuildingInfoScreen");
			info.AddComponent<MilitaryBaseBuildingInfoSoldier>();
			info.AddComponent<MilitaryBaseBuildingInfoCover>();
			SceneUtil.Set(info.AddComponent<MilitaryBaseBuildingInfoNonUnit>(), "_PropertyPrefab", Template<MilitaryBaseBuildingPropertyGUI>("property"));
			Wake(info, typeof(MilitaryBaseBuildingInfoScreen));

			foreach (Type soldierScreen in new[] { typeof(BuildingScreenRiffleman), typeof(BuildingScreenMedic), typeof(BuildingScreenMachinegunner),
				typeof(BuildingScreenEngineer), typeof(BuildingScreenShotgunner), typeof(BuildingScreenCannoneer) })
			{
				GameObject screen = Screen(soldierScreen.Name);
				screen.AddComponent(soldierScreen);
				SoldierSkillTree(screen);
				Wake(screen, null);
			}

			GameObject hospital = Screen("BuildingScreenHospital");
			hospital.AddComponent<BuildingScreenHospital>();
			SceneUtil.Set(hospital.AddComponent<BuildingScreenHospitalUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenHospitalUnitInfoIndicator>("hospital_unit_info_indicator"));
			Wake(hospital, null);

			GameObject cover = Screen("BuildingScreenCover");
			SceneUtil.Set(cover.AddComponent<BuildingScreenCover>(), "_CoverDataHandler", GameData.Get().Cover1x1DataHandler);
			SceneUtil.Set(cover.AddComponent<BuildingScreenCoverUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenCoverUnitInfoIndicator>("cover_unit_info_indicator"));
			Wake(cover, null);

			GameObject workshop = Screen("BuildingScreenWorkshop");
			workshop.AddComponent<BuildingScreenWorkshop>();
			SceneUtil.Set(workshop.AddComponent<BuildingScreenWorkshopEmplacementIndicators>(), "_IndicatorPrefab", Template<EmplacementIndicator>("emplacement_indicator"));
			Wake(workshop, null);

			GameObject scrapyard = Screen("BuildingScreenScrapyard");
			scrapyard.AddComponent<BuildingScreenScrapyard>();
			var rewardIcons = new System.Collections.Generic.List<ScrapyardMissionRewardIconsConfig.RewardIcon>();
			foreach (ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType in Enum.GetValues(typeof(ScrapyardBuildingDataHandler.ScoutMissionRewardType)))
				rewardIcons.Add(new ScrapyardMissionRewardIconsConfig.RewardIcon { _RewardType = rewardType, _Icon = Resources.Load<Sprite>("Sprites/scout_reward_" + rewardType) });
			SceneUtil.Set(scrapyard.AddComponent<ScrapyardMissionRewardIconsConfig>(), "_RewardIcons", rewardIcons);
			scrapyard.AddComponent<BuildingScreenScrapyardSelectedMissionIndicator>();
			MissionDataGui("selected_mission_data_gui", scrapyard.transform);
			for (int mission = 0; mission < GameData.Get().ScrapyardDataHandler._ScoutMissions.Count; ++mission)
			{
				GameObject missionIndicator = Part("scout_mission_" + mission, scrapyard.transform);
				MissionDataGui("mission_data_gui", missionIndicator.transform);
				SceneUtil.Set(missionIndicator.AddComponent<BuildingScreenScrapyardMissionIndicator>(), "_ScoutMissionIndex", mission);
			}
			Wake(scrapyard, null);

			Wake(Screen("BuildingScreenArsenal"), typeof(BuildingScreenArsenal));
			Wake(Screen("BuildingScreenCommander"), typeof(BuildingScreenCommander));
			Wake(Screen("BuildingScreenResourceGenerator"), typeof(BuildingScreenResourceGenerator));

			GameObject headquarters = Screen("BuildingScreenHeadquarters");
			SceneUtil.Set(headquarters.AddComponent<BuildingScreenHeadquarters>(), "_MissionIndicatorPrefab", Template<BuildingScreenHeadquartersMissionIndicator>("mission_indicator"));
			AddMissionSets(Part("missions_scroll", headquarters.transform, typeof(RectTransform), typeof(PagingScrollRect)).transform);
			Wake(headquarters, null);
		}

		//! The headquarters' map: one page per mission set, with a marker per mission (the marker's indicator is made from
		//! the screen's prefab).
		static void AddMissionSets(Transform pages)
		{
			foreach (MissionConfigurationSet missionSet in GameData.Get().MissionDatabaseHandler._MissionSets)
			{
				GameObject page = Part(missionSet._MissionSetID, pages);
				SceneUtil.Set(page.AddComponent<BuildingScreenHeadquartersMissionSet>(), "_MissionSetReference", MissionSet(missionSet));
				foreach (MissionConfiguration mission in missionSet._MissionConfigurationList)
				{
					MissionReference missionReference = new MissionReference();
					SceneUtil.Set(missionReference, "_MissionSet", MissionSet(missionSet));
					SceneUtil.Set(missionReference, "_MissionID", mission.MissionID);
					SceneUtil.Set(Part(mission.MissionID, page.transform).AddComponent<BuildingScreenHeadquartersMissionIndicatorRoot>(), "_MissionDataReference", missionReference);
				}
			}
		}

		static MissionSetReference MissionSet(MissionConfigurationSet missionSet)
		{
			MissionSetReference reference = new MissionSetReference();
			SceneUtil.Set(reference, "_MissionSetID", missionSet._MissionSetID);
			return reference;
		}

		//! A scout mission's panel with its reward indicators (copied from a template).
		static void MissionDataGui(string id, Transform parent)
		{
			GameObject missionData = Part(id, parent, typeof(RectTransform), typeof(ScrapyardScoutMissionDataGui));
			GameObject rewards = Part("mission_reward_indicators", missionData.transform);
			Part("mission_reward_indicators_parent", rewards.transform);
			SceneUtil.Set(rewards.AddComponent<ScrapyardScoutMissionRewardIndicators>(), "_RewardIndicatorPrefab", Template<ScrapyardScoutMissionRewardIndicator>("reward_indicator"));
		}

		//! A soldier building's screen shows its soldier's skill tree: one row per level, each with its two skills.
		static void SoldierSkillTree(GameObject screen)
		{
			SkillLevelDataIndicatorUI levelIndicator = Template<SkillLevelDataIndicatorUI>("skill_level_indicator");
			foreach (string skill in new[] { "skill_a_button", "skill_b_button" })
			{
				GameObject skillButton = Part(skill, levelIndicator.transform, typeof(RectTransform), typeof(Button), typeof(Animator));
				SceneUtil.Set(skillButton.AddComponent<BuildingScreenSkillButton>(), "_SkillIcon", Part("skill_icon", skillButton.transform, typeof(Image)).GetComponent<Image>());
			}

			SoldierBuildingScreenSkillTreeUI skillTree = screen.AddComponent<SoldierBuildingScreenSkillTreeUI>();
			SceneUtil.Set(skillTree, "_SkillLevelDataIndicatorUIPrefab", levelIndicator);
			SceneUtil.Set(skillTree, "_SkillBetweenLevelIndicatorPrefab", Template<SkillBetweenLevelIndicatorUI>("skill_between_level_indicator"));
		}

		//! The settings screen with its pages (each page an object with the "settings_page" ID).
		static void AddSettingsScreen()
		{
			GameObject settings = Screen("SettingsScreen");
			foreach (Type page in new[] { typeof(SettingsScreenPageMain), typeof(SettingsScreenPageAccount), typeof(SettingsScreenPageLanguages),
				typeof(SettingsScreenPageLinkDeviceSelectDataSource), typeof(SettingsScreenPageLinkDeviceSelectType), typeof(SettingsScreenPageDisplayLinkCode),
				typeof(SettingsScreenPageEnterLinkCode), typeof(SettingsScreenPageMessage), typeof(SettingsScreenPageCredits) })
			{
				GameObject pageObject = Part("settings_page", settings.transform);
				Component pageComponent = pageObject.AddComponent(page);
				if (page == typeof(SettingsScreenPageEnterLinkCode))
					Part("link_code_input", pageObject.transform, typeof(RectTransform), typeof(InputField));
				if (page == typeof(SettingsScreenPageLanguages))
				{
					SceneUtil.Set(pageComponent, "_OKButton", Part("ok_button", pageObject.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());
					SceneUtil.Set(pageComponent, "_ContentParent", Part("languages", pageObject.transform).GetComponent<RectTransform>());
					SceneUtil.Set(pageComponent, "_LanguageButton", Template<SettingsScreenLanguageIndicator>("language_button"));
				}
			}
			Wake(settings, typeof(SettingsScreen));
		}

		//! One building object per building, under MilitaryBaseBuildings (the controller's registry, where each building
		//! registers); a click on it opens the actions panel.
		static void AddBuildingObjects()
		{
			Transform buildings = SceneUtil.Create("MilitaryBaseBuildings", null, typeof(MilitaryBaseBuildings)).transform;
			GameObject.Find("MilitaryBaseController").GetComponent<MilitaryBaseController>().Buildings = buildings.GetComponent<MilitaryBaseBuildings>();
			foreach (Type building in new[] { typeof(MilitaryBaseBuildingHeadquarters), typeof(MilitaryBaseBuildingCommander), typeof(MilitaryBaseBuildingArsenal),
				typeof(MilitaryBaseBuildingRifleman), typeof(MilitaryBaseBuildingMedic), typeof(MilitaryBaseBuildingMachinegunner),
				typeof(MilitaryBaseBuildingEngineer), typeof(MilitaryBaseBuildingShotgunner), typeof(MilitaryBaseBuildingCannoneer),
				typeof(MilitaryBaseBuildingHospital), typeof(MilitaryBaseBuildingCoverInstitute), typeof(MilitaryBaseBuildingWorkshop),
				typeof(MilitaryBaseBuildingScrapyard), typeof(MilitaryBaseBuildingResourceGenerator), typeof(MilitaryBaseBuildingGate) })
			{
				GameObject buildingObject = SceneUtil.Create(building.Name.Substring("MilitaryBaseBuilding".Length), buildings);
				buildingObject.SetActive(false);
				Component component = buildingObject.AddComponent(building);
				SceneUtil.Set(component, "_LevelLabel", Part("label", buildingObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
				buildingObject.SetActive(true);
			}
		}

		//! The base's first tutorial: it opens the tech tree to show the player what the base offers, once.
		static void AddTutorials()
		{
			GameObject tutorial = SceneUtil.Create("TutorialMilitaryBase", null);
			tutorial.SetActive(false);
			tutorial.AddComponent<TutorialFlowControllerMilitaryBase>();
			GameObject step = Part("step_open_tech_tree", tutorial.transform);
			step.SetActive(false);
			SceneUtil.Set(step.AddComponent<TutorialActionOpenScreen>(), "_UIScreenTypeName", "TechTreeScreen");
			tutorial.SetActive(true);
		}

		//! An inactive screen object under the GUI root, for its parts and settings to be set before it wakes.
		static GameObject Screen(string name)
		{
			GameObject screenObject = SceneUtil.Create(name, _UIRoot, typeof(RectTransform));
			screenObject.SetActive(false);
			return screenObject;
		}

		//! Adds the screen component (if given) and activates the object: everything on it wakes as in the scene file.
		static void Wake(GameObject screenObject, Type screen)
		{
			if (screen != null) screenObject.AddComponent(screen);
			screenObject.SetActive(true);
		}

		//! A part of a screen, found by its ID (the object's name).
		static GameObject Part(string id, Transform parent, params Type[] components)
		{
			return SceneUtil.Create(id, parent, components.Length == 0 ? new[] { typeof(RectTransform) } : components);
		}

		//! The parts a screen reads by ID, each a child with its component.
		static void Parts(GameObject screen, params (string id, Type component)[] parts)
		{
			foreach (var (id, component) in parts)
				Part(id, screen.transform, component == typeof(RectTransform) ? new[] { component } : new[] { typeof(RectTransform), component });
		}

		//! An inactive prefab-like object with the component, for the screens to copy.
		static T Template<T>(string name) where T : Component
		{
			return SceneUtil.Create(name, _Templates, typeof(T) == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new[] { typeof(RectTransform), typeof(T) }).GetComponent<T>();
		}
	}
}
