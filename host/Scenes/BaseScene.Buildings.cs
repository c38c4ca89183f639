// Base scene, buildings part: the military base as the game lays it out - its controller, camera and ground, one
// building object per building, the cover types' too (under MilitaryBaseBuildings, each with its name and level label,
// its progress bars on the HUD screen and its markers), the shared actions panel of the buildings (button_enter /
// button_info / button_upgrade), the HUD (status bar with level and experience, action buttons), the purchase manager
// with its message box, the screens the buildings open with their panels, the settings screen with its pages, the first
// tutorial, the buildings' tutorials and the story after the first mission. Parts a screen looks up by ID and that are
// not made here are created blank by the lookup; list items are copied from the inactive templates made here (the
// prefabs of the scene file).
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
			GameObject baseCamera = SceneUtil.Create("MilitaryBaseCamera", null, typeof(Camera), typeof(MilitaryBaseCameraController));
			baseCamera.GetComponent<Camera>().orthographic = true;
			baseCamera.tag = "MainCamera";
			baseCamera.transform.position = new Vector3(10f, 20f, 4f);
			baseCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			SceneUtil.Create("GamePurchaseManager", null, typeof(GamePurchaseManager));
			SceneUtil.Create("GenericTimeFormatter", null, typeof(GenericTimeFormatter));
			// The names of the upgrade screen's rows that the buildings and units share.
			var upgradeRows = SceneUtil.Create("BuildingUpgradeUnlockIndicatorsConfiguration", null, typeof(BuildingUpgradeUnlockIndicatorsConfiguration)).GetComponent<BuildingUpgradeUnlockIndicatorsConfiguration>();
			foreach (var (row, key) in new[] { (upgradeRows._HealthUpgradeConfig, "PROPERTY_HEALTH"), (upgradeRows._ArmorUpgradeConfig, "PROPERTY_ARMOR"),
				(upgradeRows._DamageUpgradeConfig, "PROPERTY_DAMAGE"), (upgradeRows._CapacityUpgradeConfig, "PROPERTY_SOLDIER_CAPACITY"),
				(upgradeRows._CoverCapacityUpgradeConfig, "PROPERTY_COVER_CAPACITY"), (upgradeRows._SkillUpgradeConfig, "PROPERTY_SKILLS"), (upgradeRows._ExperienceGainConfig, "PROPERTY_EXPERIENCE") })
				row._PropertyName = new LocalisedString(key);
			AddCurrencyIcons();

			AddHud();
			AddBuildingScreens();
			AddSettingsScreen();
			AddBuildingObjects();
			AddTutorials();

			// The scene is saved with the base's HUD open.
			SceneUtil.Create("OpenedScreens", null, typeof(OpenedOnStart)).GetComponent<OpenedOnStart>()._Screens =
				new ScreenBase[] { _UIRoot.Find("PlayerStatusBarScreen").GetComponent<ScreenBase>(), _UIRoot.Find("MilitaryBaseActionButtonsScreen").GetComponent<ScreenBase>(),
					_UIRoot.Find("HUDScreen").GetComponent<ScreenBase>() };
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
			GameObject experience = Part("experience_indicator_ui", statusBar.transform);
			ValueIndicator("experience_indicator", experience.transform);
			ValueIndicator("level_indicator", experience.transform);
			experience.AddComponent<CurrentExperienceIndicatorUI>();
			GameObject level = Part("level_indicator_ui", statusBar.transform);
			ValueIndicator("level_indicator", level.transform);
			level.AddComponent<CurrentLevelIndicatorUI>();
			Wake(statusBar, typeof(PlayerStatusBarScreen));

			// The screen the buildings' progress bars are drawn on (over the buildings).
			Wake(Screen("HUDScreen"), typeof(HUDScreen));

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
			ValueIndicator("currency_value_indicator", indicatorObject.transform);
			return indicatorObject.GetComponent(indicator);
		}

		//! A value of the status bar with its label.
		static void ValueIndicator(string id, Transform parent)
		{
			GameObject valueObject = Part(id, parent);
			valueObject.SetActive(false);
			StatusBarIntegerValueIndicatorUI value = valueObject.AddComponent<StatusBarIntegerValueIndicatorUI>();
			object guiObjects = typeof(StatusBarIntegerValueIndicatorUI).GetField("_GuiObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(value);
			SceneUtil.Set(guiObjects, "_ValueLabel", Part("value_label", valueObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			valueObject.SetActive(true);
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
			MilitaryBaseUpgradeBuildingScreen upgradeScreen = upgrade.AddComponent<MilitaryBaseUpgradeBuildingScreen>();
			SceneUtil.Set(upgradeScreen, "_BuildBuildingString", new LocalisedString("BUILD"));
			SceneUtil.Set(upgradeScreen, "_UpgradeBuildingString", new LocalisedString("UPGRADE"));
			// The gem purchases of the screen ask first (a purchase with a name or question shows the purchase message box).
			foreach (var (field, key) in new[] { ("_InstantUpgradePurchaseConfiguration", "INSTANT_UPGRADE"), ("_InstantFinishUpgradePurchaseConfiguration", "INSTANT_FINISH_UPGRADE"),
				("_InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration", "INSTANT_FINISH_AND_UPGRADE") })
				SceneUtil.Set(upgradeScreen, field, new GamePurchaseManager.PurchaseForHardCurrencyConfiguration { _PurchaseNameLocKey = key + "_TITLE", _PurchaseQuestionLocKey = key + "_QUESTION" });
			Wake(upgrade, null);

			// The info screen's panels of a soldier's, a cover's and any other building, each under a parent of its own that
			// only the panel shown activates; the level and description labels are shared.
			GameObject info = Screen("MilitaryBaseBuildingInfoScreen");
			InfoPanel(info, typeof(MilitaryBaseBuildingInfoSoldier), "soldier_info_parent", ("soldier_image", typeof(Image)), ("soldier_status_text", typeof(Text)),
				("soldier_standard_status_indicator", typeof(RectTransform)), ("soldier_elite_status_indicator", typeof(RectTransform)),
				("soldier_talent_image", typeof(Image)), ("soldier_talent_name_text", typeof(Text)), ("soldier_talent_description_text", typeof(Text)));
			InfoPanel(info, typeof(MilitaryBaseBuildingInfoCover), "cover_info_parent", ("cover_image", typeof(Image)), ("cover_type_image", typeof(Image)),
				("cover_status_text", typeof(Text)), ("cover_standard_status_indicator", typeof(RectTransform)), ("cover_elite_status_indicator", typeof(RectTransform)),
				("cover_skin_description_text", typeof(Text)));
			SceneUtil.Set(InfoPanel(info, typeof(MilitaryBaseBuildingInfoNonUnit), "non_unit_info_parent", ("status_parent", typeof(RectTransform))),
				"_PropertyPrefab", Template<MilitaryBaseBuildingPropertyGUI>("property"));
			Wake(info, typeof(MilitaryBaseBuildingInfoScreen));

			// The colours and texts the building screens show property changes and statuses with.
			BuildingScreenData screenData = Resources.Load<BuildingScreenData>("Screens/BuildingScreenData");
			foreach (Type soldierScreen in new[] { typeof(BuildingScreenRiffleman), typeof(BuildingScreenMedic), typeof(BuildingScreenMachinegunner),
				typeof(BuildingScreenEngineer), typeof(BuildingScreenShotgunner), typeof(BuildingScreenCannoneer) })
			{
				GameObject screen = Screen(soldierScreen.Name);
				SoldierDataHandlerBase soldier = ((SoldierBuildingScreenBase)screen.AddComponent(soldierScreen)).SoldierData;
				SceneUtil.Set(screen.AddComponent<SoldierPropertyChangeIndicatorUI>(), "_BuildingScreenData", screenData);
				SkillTree(screen.AddComponent<SoldierBuildingScreenSkillTreeUI>());
				SoldierPanels(screen, soldier);
				Wake(screen, null);
			}

			GameObject hospital = Screen("BuildingScreenHospital");
			hospital.AddComponent<BuildingScreenHospital>();
			SceneUtil.Set(hospital.AddComponent<BuildingScreenHospitalUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenHospitalUnitInfoIndicator>("hospital_unit_info_indicator"));
			GameObject healAll = Part("heal_all_gui", hospital.transform);
			Parts(healAll, ("instant_heal_all_hc_button", typeof(Button)), ("instant_heal_all_hc_label", typeof(Text)), ("instant_heal_all_by_watching_ads_button", typeof(Button)),
				("speed_up_healing_hc_button", typeof(Button)), ("speed_up_healing_hc_label", typeof(Text)), ("speed_up_healing_by_watching_ads_button", typeof(Button)),
				("enable_on_instant_heal_mode", typeof(RectTransform)), ("enable_on_speed_up_healing_mode", typeof(RectTransform)), ("boost_button", typeof(Button)),
				("boost_button_text", typeof(Text)), ("boost_remaining_time_indicator_image", typeof(Image)), ("remaining_boost_text_1", typeof(Text)),
				("remaining_boost_text_2", typeof(Text)), ("boost_description_text", typeof(Text)), ("enable_on_boost_active", typeof(RectTransform)), ("enable_on_boost_inactive", typeof(RectTransform)));
			healAll.AddComponent<BuildingScreenHospitalHealAllGui>();
			GameObject capacity = Part("capacity_indicator", hospital.transform);
			Parts(capacity, ("capacity_animator", typeof(Animator)), ("capacity_text", typeof(Text)), ("max_capacity_text", typeof(Text)), ("capacity_indicator_progress_image", typeof(Image)));
			capacity.AddComponent<BuildingScreenHospitalCapacityIndicator>();
			Wake(hospital, null);

			// The cover institute's screen: the status of the cover shown (stock, stats, elite status) and its skill tree.
			GameObject cover = Screen("BuildingScreenCover");
			SceneUtil.Set(cover.AddComponent<BuildingScreenCover>(), "_CoverDataHandler", GameData.Get().Cover1x1DataHandler);
			SceneUtil.Set(cover.AddComponent<BuildingScreenCoverUnitInfo>(), "_UnitInfoIndicatorPrefab", Template<BuildingScreenCoverUnitInfoIndicator>("cover_unit_info_indicator"));
			Parts(cover, ("cover_status_animator", typeof(Animator)), ("cover_health_value_label", typeof(Text)), ("cover_health_value_progress_image", typeof(Image)),
				("cover_damage_reduction_value_label", typeof(Text)), ("cover_damage_reduction_value_progress_image", typeof(Image)), ("cover_command_points_value_text", typeof(Text)),
				("cover_command_points_value_progress_image", typeof(Image)), ("covers_in_stock_count_value_label", typeof(Text)), ("status_label", typeof(Text)),
				("free_capacity_text", typeof(Text)), ("purchase_elite_status_button", typeof(Button)), ("max_health_value_change_label", typeof(Text)),
				("damage_reduction_value_change_label", typeof(Text)));
			SceneUtil.Set(cover.AddComponent<CoverCurrentStatusUI>(), "_BuildingScreenData", screenData);
			SceneUtil.Set(cover.AddComponent<CoverPropertyChangeIndicatorUI>(), "_BuildingScreenData", screenData);
			SceneUtil.Set(cover.AddComponent<CoverBuildingScreenSkillTreeUI>(), "_CoverDataHandler", GameData.Get().Cover1x1DataHandler);
			SkillTree(cover.GetComponent<BuildingScreenSkillTreeUI>());
			Wake(cover, null);

			GameObject workshop = Screen("BuildingScreenWorkshop");
			workshop.AddComponent<BuildingScreenWorkshop>();
			SceneUtil.Set(workshop.AddComponent<BuildingScreenWorkshopEmplacementIndicators>(), "_IndicatorPrefab", Template<EmplacementIndicator>("emplacement_indicator"));
			// The selected emplacement's panel has a level label of its own (each indicator has one of the default ID).
			SceneUtil.Set(workshop.GetComponent<EmplacementGuiData>(), "_LevelLabelComponentID", "selected_emplacement_level_label");
			Part("selected_emplacement_level_label", Part("selected_emplacement_content", workshop.transform).transform, typeof(RectTransform), typeof(Text));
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
				missionIndicator.AddComponent<PressureDragItem>();
			}
			// A pressed drag over the missions selects each and collects its rewards (the missions' scroll stops meanwhile).
			Part("disable_on_pressure_drag", scrapyard.transform, typeof(RectTransform), typeof(ScrollRect));
			scrapyard.AddComponent<BuildingScreenScrapyardPressureHandler>();
			scrapyard.AddComponent<PressureDragEventsHandler>();
			Wake(scrapyard, null);

			Wake(Screen("BuildingScreenArsenal"), typeof(BuildingScreenArsenal));
			Wake(Screen("BuildingScreenCommander"), typeof(BuildingScreenCommander));
			Wake(Screen("BuildingScreenResourceGenerator"), typeof(BuildingScreenResourceGenerator));

			// The headquarters' selected mission panel with its description, star objectives and rewards.
			GameObject headquarters = Screen("BuildingScreenHeadquarters");
			Parts(headquarters, ("selected_mission_description_label", typeof(Text)), ("2nd_star_objective_label", typeof(Text)), ("3rd_star_objective_label", typeof(Text)),
				("selected_mission_soft_currency_label", typeof(Text)), ("selected_mission_resources_label", typeof(Text)));
			headquarters.AddComponent<BuildingScreenHeadquartersMissionGuiExtended>();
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
			ScrapyardScoutMissionRewardIndicators indicators = rewards.AddComponent<ScrapyardScoutMissionRewardIndicators>();
			SceneUtil.Set(indicators, "_RewardIndicatorPrefab", Template<ScrapyardScoutMissionRewardIndicator>("reward_indicator"));
			SceneUtil.Set(indicators, "_RandomRewardIndicatorPrefab", Template<ScrapyardScoutMissionRandomRewardIndicator>("random_reward_indicator"));
		}

		//! A soldier building screen's panels about its soldier: healthy and injured soldiers (with the way to the hospital),
		//! the soldier's properties, its specialization, and the lock over the skill tree until it can be unlocked.
		static void SoldierPanels(GameObject screen, SoldierDataHandlerBase soldier)
		{
			Parts(screen, ("healthy_soldiers_count_label", typeof(Text)), ("injured_soldiers_count_label", typeof(Text)), ("health_indicator_animator", typeof(Animator)),
				("hospital_button", typeof(Button)));
			Part("specialization_a_button", screen.transform, typeof(RectTransform), typeof(Button), typeof(Animator), typeof(BuildingScreenSoldierSpecializationButton));
			SceneUtil.Set(screen.AddComponent<SoldierCurrentHealthStatusUI>(), "_SoldierData", soldier);
			SceneUtil.Set(screen.AddComponent<SoldierSpecializationUI>(), "_SoldierData", soldier);

			GameObject properties = Part("soldier_properties", screen.transform);
			foreach (string property in new[] { "health", "damage", "armor", "movement_speed", "range", "command_points" })
				Parts(properties, (property + "_value_label", typeof(Text)), (property + "_button", typeof(Button)));
			SceneUtil.Set(properties.AddComponent<SoldierCurrentPropertiesUI>(), "_SoldierData", soldier);

			GameObject skillTreeLock = Part("skill_tree_lock", screen.transform);
			Parts(skillTreeLock, ("animator", typeof(Animator)), ("level_text", typeof(Text)));
			skillTreeLock.AddComponent<SoldierContentLockGui>();
		}

		//! A panel of the info screen, with its parts under its own parent.
		static Component InfoPanel(GameObject screen, Type panel, string parentID, params (string id, Type component)[] parts)
		{
			Component component = screen.AddComponent(panel);
			SceneUtil.Set(component, "_InfoParentComponentID", parentID);
			Parts(Part(parentID, screen.transform), parts);
			return component;
		}

		//! A building screen's skill tree (a soldier's or a cover's): one row per level, each with its two skills.
		static void SkillTree(BuildingScreenSkillTreeUI skillTree)
		{
			SkillLevelDataIndicatorUI levelIndicator = Template<SkillLevelDataIndicatorUI>("skill_level_indicator");
			foreach (string skill in new[] { "skill_a_button", "skill_b_button" })
			{
				GameObject skillButton = Part(skill, levelIndicator.transform, typeof(RectTransform), typeof(Button), typeof(Animator));
				SceneUtil.Set(skillButton.AddComponent<BuildingScreenSkillButton>(), "_SkillIcon", Part("skill_icon", skillButton.transform, typeof(Image)).GetComponent<Image>());
			}

			SceneUtil.Set(skillTree, "_SkillLevelDataIndicatorUIPrefab", levelIndicator);
			SceneUtil.Set(skillTree, "_SkillBetweenLevelIndicatorPrefab", Template<SkillBetweenLevelIndicatorUI>("skill_between_level_indicator"));

			// The timer shown over a skill while it is being learnt.
			TimerIndicatorUI timer = Template<TimerIndicatorUI>("skill_timer_indicator");
			Parts(timer.gameObject, ("remaining_time_label", typeof(Text)), ("animator", typeof(Animator)));
			timer.gameObject.AddComponent<TimerFinishedClip>();
			SceneUtil.Set(skillTree.GetComponent<TimerIndicatorUIManager>(), "_TimerIndicatorPrefab", timer);
		}

		//! The timer's finish clip (art: a blank clip): once the animator's "finished" trigger starts it, it ends at once and
		//! sends its end event to the timer, as the clip's animation event does.
		class TimerFinishedClip : MonoBehaviour
		{
			void Update()
			{
				Animator animator = transform.Find("animator").GetComponent<Animator>();
				if (animator.GetBool("finished"))
				{
					animator.ResetTrigger("finished");
					GetComponent<TimerIndicatorUI>().Animator_AnimationFinished();
				}
			}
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
				if (page == typeof(SettingsScreenPageMain))
				{
					GameObject sound = Part("sound_settings", pageObject.transform);
					Parts(sound, ("music_toggle", typeof(Toggle)), ("audio_toggle", typeof(Toggle)));
					sound.AddComponent<SoundSettingsWidget>();
				}
				if (page == typeof(SettingsScreenPageEnterLinkCode))
					Part("link_code_input", pageObject.transform, typeof(RectTransform), typeof(InputField));
				if (page == typeof(SettingsScreenPageLanguages))
				{
					SceneUtil.Set(pageComponent, "_OKButton", Part("ok_button", pageObject.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());
					SceneUtil.Set(pageComponent, "_ContentParent", Part("languages", pageObject.transform).GetComponent<RectTransform>());
					SceneUtil.Set(pageComponent, "_LanguageButton", Template<SettingsScreenLanguageIndicator>("language_button"));
				}
			}
			Part("disable_on_pressure_drag", settings.transform, typeof(RectTransform), typeof(ScrollRect));
			settings.AddComponent<SettingsScreenPressureHandler>();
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
				GameObject buildingObject = BuildingObject(building.Name.Substring("MilitaryBaseBuilding".Length), buildings, building);
				if (building == typeof(MilitaryBaseBuildingHospital))
					InjuredSoldiersIndicator(buildingObject);
				if (building == typeof(MilitaryBaseBuildingHeadquarters))
					ArmySurplusIndicator(buildingObject);
				buildingObject.SetActive(true);
			}

			// The cover types' buildings (named after their covers): building one makes its cover available in the cover
			// institute, and each upgrade raises the cover's level.
			foreach (CoverDataHandlerBase cover in CoverDataHandlerHelper.CoverDataHandlerList)
			{
				GameObject coverObject = BuildingObject(cover.GameDataTypeID, buildings, typeof(MilitaryBaseBuildingCover));
				SceneUtil.Set(coverObject.GetComponent<MilitaryBaseBuildingCover>(), "_CoverDataHandler", cover);
				coverObject.SetActive(true);
			}
		}

		//! An inactive building object with its building component, level label and HUD.
		static GameObject BuildingObject(string name, Transform buildings, Type building)
		{
			GameObject buildingObject = SceneUtil.Create(name, buildings);
			buildingObject.SetActive(false);
			SceneUtil.Set(buildingObject.AddComponent(building), "_LevelLabel", Part("label", buildingObject.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			HudProgressBars(buildingObject.transform, building);
			return buildingObject;
		}

		//! The building's HUD over it, drawn on the HUD screen: the bar of its upgrade and, on the buildings that work on
		//! something over time (healing, creating covers, scout missions, emplacement upgrades), the bar of that work.
		static void HudProgressBars(Transform building, Type buildingType)
		{
			bool special = buildingType == typeof(MilitaryBaseBuildingHospital) || buildingType == typeof(MilitaryBaseBuildingCoverInstitute)
				|| buildingType == typeof(MilitaryBaseBuildingScrapyard) || buildingType == typeof(MilitaryBaseBuildingWorkshop);
			GameObject anchor = Part("hud_anchor", building);
			SceneUtil.Set(anchor.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", HudPrefab(special));
			anchor.AddComponent<HUDBuildingUpgradeProgressBar>();
			if (buildingType == typeof(MilitaryBaseBuildingHospital)) anchor.AddComponent<HUDBuildingSpecialProgressBarHospital>();
			if (buildingType == typeof(MilitaryBaseBuildingCoverInstitute)) anchor.AddComponent<HUDBuildingSpecialProgressBarCover>();
			if (buildingType == typeof(MilitaryBaseBuildingScrapyard)) anchor.AddComponent<HUDBuildingSpecialProgressBarScrapyard>();
			if (buildingType == typeof(MilitaryBaseBuildingWorkshop)) anchor.AddComponent<HUDBuildingSpecialProgressBarWorkshop>();
		}

		//! The HUD prefab: a bar with its remaining time under "hud_root", and with special the second bar under "special_hud_root".
		static GameObject HudPrefab(bool special)
		{
			string name = special ? "building_hud_special" : "building_hud";
			Transform prefab = _Templates.Find(name);
			if (prefab != null) return prefab.gameObject;
			prefab = SceneUtil.Create(name, _Templates, typeof(RectTransform)).transform;
			foreach (string prefix in special ? new[] { "", "special_" } : new[] { "" })
			{
				Transform root = Part(prefix + "hud_root", prefab).transform;
				GameObject bar = Part(prefix + "bar", root, typeof(RectTransform), typeof(ProgressBarHUDComponent));
				SceneUtil.Set(bar.GetComponent<ProgressBarHUDComponent>(), "_ProgressBarVisObject", Part("bar_fill", bar.transform, typeof(RectTransform), typeof(Image)));
				Part(prefix + "time_remaining", root, typeof(RectTransform), typeof(Text));
			}
			return prefab.gameObject;
		}

		//! The marker of the army surplus reward that can be collected (a shop item's reward over time): a click collects it.
		static void ArmySurplusIndicator(GameObject headquarters)
		{
			GameObject marker = Part("army_surplus", headquarters.transform);
			ArmySurplusCollectRewardIndicator indicator = marker.AddComponent<ArmySurplusCollectRewardIndicator>();
			Part("collect_army_surplus_reward_indicator", marker.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(indicator.OnClickedOnIndicator);
		}

		//! The hospital's marker of injured soldiers waiting for a bed: a click on it opens the hospital.
		static void InjuredSoldiersIndicator(GameObject hospital)
		{
			HospitalBuildingInjuredSoldiersIndicator indicator = hospital.AddComponent<HospitalBuildingInjuredSoldiersIndicator>();
			Part("injured_soldiers_indicator_parent", hospital.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(indicator.OnClickedOnIndicator);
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

			// The buildings' tutorials, each once: one runs when its building's screen first opens, the workshop's also once the
			// workshop is built. Each first checks that its building is built, then shows its hint (on a background of which
			// only one shows while several run).
			GameData gameData = GameData.Get();
			BuildingTutorial("TutorialBuildingHQ", typeof(TutorialFlowControllerBuildingHQ), gameData.HeadquartersBuildingDataHandler);
			BuildingTutorial("TutorialBuildingRifleman", typeof(TutorialFlowControllerBuildingRifleman), gameData.RiflemanBuildingDataHandler);
			BuildingTutorial("TutorialBuildingHospital", typeof(TutorialFlowControllerBuildingHospital), gameData.HospitalDataHandler);
			BuildingTutorial("TutorialBuildingCover", typeof(TutorialFlowControllerBuildingCover), gameData.CoverBuildingDataHandler);
			BuildingTutorial("TutorialBuildingWorkshop", typeof(TutorialFlowControllerBuildingWorkshop), gameData.WorkshopBuildingDataHandler);
			BuildingTutorial("TutorialBuildingScrapyard", typeof(TutorialFlowControllerBuildingScrapyard), gameData.ScrapyardDataHandler);
			BuildingTutorial("TutorialBuildingBuiltWorkshop", typeof(TutorialFlowControllerBuildingBuiltWorkshop), gameData.WorkshopBuildingDataHandler);

			// The story after the intro battle (the first mission), once: its hint shows when the player comes back from that
			// mission with a star.
			GameObject story = SceneUtil.Create("TutorialPostMissionStory", _UIRoot, typeof(RectTransform));
			story.SetActive(false);
			SceneUtil.Set(story.AddComponent<TutorialFlowControllerPostMissionStory>(), "_MissionID", gameData.MissionDatabaseHandler.FindMissionData(m => true).MissionID);
			GameObject storyHint = Part("step_story", story.transform);
			storyHint.SetActive(false);
			storyHint.AddComponent<TutorialActionNop>();
			Part("background", storyHint.transform, typeof(RectTransform), typeof(Image), typeof(TutorialSingleBackgroundLimiter));
			story.SetActive(true);
		}

		static void BuildingTutorial(string name, Type flow, BuildingDataHandlerBase building)
		{
			GameObject tutorial = SceneUtil.Create(name, _UIRoot, typeof(RectTransform));
			tutorial.SetActive(false);
			tutorial.AddComponent(flow);
			GameObject built = Part("step_building_built", tutorial.transform);
			built.SetActive(false);
			TutorialConditionBuildingLevel condition = built.AddComponent<TutorialConditionBuildingLevel>();
			SceneUtil.Set(condition, "_Building", building);
			object atLeastOne = IntCompareCondition._Default;
			SceneUtil.Set(atLeastOne, "_CompareType", Enum.Parse(typeof(IntCompareCondition).GetNestedType("CompareType", System.Reflection.BindingFlags.NonPublic), "GreaterOrEqual"));
			SceneUtil.Set(atLeastOne, "_RightValue", BuildingDataHandlerBase._MinBuildingLevel);
			SceneUtil.Set(condition, "_Condition", atLeastOne);
			GameObject hint = Part("step_hint", tutorial.transform);
			hint.SetActive(false);
			hint.AddComponent<TutorialActionNop>();
			Part("background", hint.transform, typeof(RectTransform), typeof(Image), typeof(TutorialSingleBackgroundLimiter));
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
