// Mission scene, missions part: the combat of the mission chosen at the headquarters. The camera looks down on a 20 x 8
// grid of 1 m cells from the origin; the scene controller's object holds the objective, soldier and cover managers and
// is where the player's soldiers enter; the player wins by taking a soldier across the finish line at x = 18; the
// grid holds the map's wall (a grid blocker) and a standard (a grid object abilities may target); the defender holds a
// power supply, two turrets and a mine (prefabs in Resources/Prefabs), each but the mine with its health bar and ability
// target in the HUD (named after it: screen_transform_TurretNorthTarget, ...); the screens are the HUD screen (the units'
// markers: soldiers' and covers' own, from their prefabs), the gameplay screen with a spawn button per unit kind and a
// button per commander ability (made from their templates), command points, clock and pause button, pause, result (with
// the battle's stats and its clips), fade and message box. The units' prefabs are what the game data refers to; a data
// handler without one gets its prefab here; their ability clip is played by a host component. The first mission's scene
// holds the intro tutorial until the mission has a result.
using System;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	public static partial class MissionScene
	{
		static readonly string[] _CommanderAbilities = { "ExplosiveBarrage", "FieldRepairs", "FocusFire", "Sabotage" };
		static readonly string[] _StarAnimators = { "first_star_animator", "second_star_animator", "third_star_animator" };

		static partial void AddMission()
		{
			// The app keeps its mission controller across scenes; a mission scene started on its own gets one.
			if (MissionController.Get() == null)
				SceneUtil.Create("MissionController", null, typeof(MissionController));
			if (EventSystem.current == null)
				SceneUtil.Create("EventSystem", null, typeof(EventSystem));
			UsePrefabs();
			// First, so that the HUD screen is up before the markers of the scene's objects.
			AddScreens();

			GameObject cameraObject = SceneUtil.Create("Main Camera", null, typeof(Camera), typeof(CombatCameraController));
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(10f, 20f, 4f);
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			GameObject controller = SceneUtil.Create("CombatSceneController", null, typeof(CombatSceneController), typeof(ObjectiveManager),
				typeof(SoldierManager), typeof(CoverManager), typeof(EffectsManager));
			controller.transform.position = new Vector3(0.5f, 0f, 4.5f);

			// The map's objects stand on the grid, which comes after the controller they reach it through.
			Transform grid = AddGrid().transform;
			GameObject wall = SceneUtil.Create("Wall", grid, typeof(GridBlocker));
			wall.transform.position = new Vector3(7f, 0f, 7.5f);
			wall.GetComponent<GridBlocker>().GridSizeX = 2;
			GameObject standard = SceneUtil.Create("Standard", grid, typeof(StandardGridObject));
			standard.transform.position = new Vector3(10.5f, 0f, 6.5f);
			AddHUD(standard.transform, "HUDTarget", "Prefabs/HUD/StandardTarget", typeof(HUDStandardSpecialAbilityTarget));

			GameObject finishLine = SceneUtil.Create("FinishLine", null, typeof(FinishLineObjective));
			finishLine.tag = "Objective";
			finishLine.transform.position = new Vector3(18f, 0f, 4f);
			FinishLineObjective objective = finishLine.GetComponent<FinishLineObjective>();
			objective._ForTeam = Team.Friendly;
			objective._RequiredForMissionSuccess = true;

			AddHUD(AddEmplacement("PowerSupply", "Prefabs/BasicGenerator", 15, 4), typeof(HUDPowerSupplyHealth), typeof(HUDPowerSupplySpecialAbilityTarget));
			AddHUD(AddEmplacement("TurretNorth", "Prefabs/TurretMachinegun", 13, 6), typeof(HUDTurretHealth), typeof(HUDTurretSpecialAbilityTarget));
			AddHUD(AddEmplacement("TurretSouth", "Prefabs/TurretMachinegun", 13, 2), typeof(HUDTurretHealth), typeof(HUDTurretSpecialAbilityTarget));
			AddEmplacement("Mine", "Prefabs/TrapMine", 9, 1);

			// The first mission is the intro battle until its result is recorded: its scene holds the intro tutorial (last,
			// so that it starts once the controller has opened the gameplay screen with its spawn buttons).
			MissionConfiguration mission = MissionController.Get().CurrentMissionData;
			if (mission != null && mission == GameData.Get().MissionDatabaseHandler.FindMissionData(m => true)
				&& !GameSaveController.Get().HasKey(mission.GetPlayerStarResultSaveKey()))
				AddIntroTutorial();
		}

		//! The intro tutorial: a new player's riflemen and covers fight at level 1 and the spawn buttons don't use units up.
		//! Its step holds the battle's HUD screen (the units' markers its hints point at), which the scene controller
		//! closes when the battle ends: the tutorial ends there, and the result screen records the mission's result.
		static void AddIntroTutorial()
		{
			GameObject tutorial = SceneUtil.Create("TutorialIntro", null);
			tutorial.SetActive(false);
			tutorial.AddComponent<TutorialFlowControllerIntroTutorial>();
			GameObject step = SceneUtil.Create("step_battle", tutorial.transform);
			step.SetActive(false);
			SceneUtil.Set(step.AddComponent<TutorialActionOpenScreen>(), "_UIScreenTypeName", "HUDScreen");
			tutorial.SetActive(true);
		}

		//! The screens: the HUD screen that the units' markers show in, fade, message box, gameplay, pause and result; the
		//! currency configuration their value indicators animate by.
		static void AddScreens()
		{
			SceneUtil.Create("CurrencyIconsUIConfiguration", null, typeof(CurrencyIconsUIConfiguration));
			Transform root = SceneUtil.Create("UIRoot", null, typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform;
			foreach (Type screen in new[] { typeof(HUDScreen), typeof(FadeScreen) })
				SceneUtil.Create(screen.Name, root, typeof(RectTransform), screen);
			AddGameplayScreen(root);
			AddPauseScreen(root);
			AddResultScreen(root);
		}

		//! The grid, with the layers that show a soldier's and a commander's ability range on it.
		static GameObject AddGrid()
		{
			return SceneUtil.Create("Grid", null, typeof(Our.Grid), typeof(GridVisualizationLayerCommanderAbility), typeof(GridVisualizationLayerSpecialAbility));
		}

		//! A HUD anchor under the object: its marker (the UI prefab) shows in the HUD screen, run by the behaviours.
		static void AddHUD(Transform target, string name, string uiPrefab, params Type[] behaviours)
		{
			GameObject anchor = SceneUtil.Create(name, target, typeof(HUDWorldSpaceAnchor));
			SceneUtil.Set(anchor.GetComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", Resources.Load<GameObject>(uiPrefab));
			foreach (Type behaviour in behaviours)
				anchor.AddComponent(behaviour);
		}

		//! An emplacement's health bar and the target the player's soldiers aim their abilities at, named after it.
		static void AddHUD(Transform emplacement, Type health, Type target)
		{
			AddHUD(emplacement, emplacement.name + "Health", "Prefabs/HUD/ProgressBar", health);
			AddHUD(emplacement, emplacement.name + "Target", "Prefabs/HUD/UnitButton", target);
		}

		//! The prefabs the data handlers of the player's soldiers and covers refer to, and the soldiers' ability clip.
		static void UsePrefabs()
		{
			SceneUtil.Create("SoldierAbilityClip", null, typeof(SoldierAbilityClip));
			foreach (IPlayerSpawnableUnit unit in GameData.Get().GetAllDataHandlersOfType<IPlayerSpawnableUnit>().Values)
			{
				string prefix = unit is SoldierDataHandlerBase ? "Prefabs/Soldier" : "Prefabs/";
				if (unit.GetSpawnableUnitPrefab() == null)
					SceneUtil.Set(unit, "_SpawnPrefab", Resources.Load<GameObject>(prefix + ((GameDataHandlerBase)unit).GameDataTypeID));
			}
		}

		//! A soldier's ability clip (art: a blank clip): once the soldier plays its ability (the fire state with the
		//! ability order taken), the clip sends its event to the soldier's ability, as the clip's animation event does.
		class SoldierAbilityClip : MonoBehaviour
		{
			void Update()
			{
				foreach (SoldierSpecialAbilityHandler ability in FindObjectsOfType<SoldierSpecialAbilityHandler>())
				{
					Soldier soldier = ability.Soldier;
					if (soldier.Body.Brain.CurrentAnimBehaviour is AnimBehaviourFire && soldier.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>() != null)
						ability.Animator_UseSpecialAbility();
				}
			}
		}

		static Transform AddEmplacement(string name, string prefab, int cellX, int cellY)
		{
			GameObject emplacement = Object.Instantiate(Resources.Load<GameObject>(prefab), new Vector3(cellX + 0.5f, 0f, cellY + 0.5f), Quaternion.identity);
			emplacement.name = name;
			return emplacement.transform;
		}

		static void AddGameplayScreen(Transform root)
		{
			GameObject screenObject = SceneUtil.Create("GameplayScreen", root, typeof(RectTransform));
			GameplayScreen screen = screenObject.AddComponent<GameplayScreen>();

			GameObject spawnButton = AddButtonTemplate("SpawnButton", screenObject.transform);
			GameplayScreenSpawnButtonUIComponent spawn = spawnButton.AddComponent<GameplayScreenSpawnButtonUIComponent>();
			SceneUtil.Set(spawn, "_BackgroundIcon", spawnButton.transform.Find("Background").GetComponent<Image>());
			SceneUtil.Set(spawn, "_CPCostText", spawnButton.transform.Find("Cost").GetComponent<Text>());
			SceneUtil.Set(spawn, "_RemainingUnitsText", SceneUtil.Create("Remaining", spawnButton.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			SceneUtil.Set(screen, "_SpawnButtonTemplate", spawn);

			GameObject abilityButton = AddButtonTemplate("AbilityButton", screenObject.transform);
			GameplayScreenCommanderAbilityButtonUIComponent ability = abilityButton.AddComponent<GameplayScreenCommanderAbilityButtonUIComponent>();
			SceneUtil.Set(ability, "_BackgroundIcon", abilityButton.transform.Find("Background").GetComponent<Image>());
			SceneUtil.Set(ability, "_CPCostText", abilityButton.transform.Find("Cost").GetComponent<Text>());
			SceneUtil.Set(screen, "_CommanderAbilityButtonTemplate", ability);

			var abilities = new System.Collections.Generic.List<GameObject>();
			foreach (string name in _CommanderAbilities)
				abilities.Add(Resources.Load<GameObject>("Prefabs/CommanderAbility" + name));
			SceneUtil.Set(screen, "_CommanderAbilityPrefabs", abilities);

			// The command points: the scene's current points (the text) inside the status bar of the headquarters' points.
			Transform commandPoints = SceneUtil.Create("CommandPoints", screenObject.transform, typeof(RectTransform), typeof(CommandPointsIndicatorUI)).transform;
			Transform indicator = SceneUtil.Create("command_points_indicator", commandPoints, typeof(RectTransform), typeof(StatusBarIntegerValueIndicatorUI)).transform;
			SceneUtil.Create("Value", indicator, typeof(RectTransform), typeof(Text), typeof(GameplayScreenCommandPointsUIComponent));

			// The mission clock with its bar and the stars still to be won (its parts by their IDs).
			Transform clock = SceneUtil.Create("MissionTime", screenObject.transform, typeof(RectTransform), typeof(GameplayTimeProgressIndicator)).transform;
			SceneUtil.Create("progress_indicator_image", clock, typeof(RectTransform), typeof(Image));
			SceneUtil.Create("time_text", clock, typeof(RectTransform), typeof(Text));
			foreach (string animator in new[] { "indicator_animator", "first_star_animator", "second_star_animator", "third_star_animator" })
				SceneUtil.Create(animator, clock, typeof(RectTransform), typeof(Animator));

			SceneUtil.Create("PauseButton", screenObject.transform, typeof(RectTransform), typeof(Image), typeof(GameplayScreenPauseButtonUIComponent));
			SceneUtil.Create("Retreat", screenObject.transform, typeof(RectTransform), typeof(GameplayScreenRetreatGameButton));
		}

		//! An inactive button with its icon and cost label, which the screen copies for each unit kind.
		static GameObject AddButtonTemplate(string name, Transform parent)
		{
			GameObject button = SceneUtil.Create(name, parent, typeof(RectTransform), typeof(Image));
			button.SetActive(false);
			SceneUtil.Create("Background", button.transform, typeof(RectTransform), typeof(Image));
			SceneUtil.Create("Cost", button.transform, typeof(RectTransform), typeof(Text));
			return button;
		}

		static void AddPauseScreen(Transform root)
		{
			GameObject screen = SceneUtil.Create("PauseScreen", root, typeof(RectTransform), typeof(PauseScreen));
			SceneUtil.Create("Resume", screen.transform, typeof(RectTransform), typeof(Image), typeof(PauseScreenResumeButtonUIComponent));
			SceneUtil.Create("Restart", screen.transform, typeof(RectTransform), typeof(Image), typeof(PauseScreenRestartButtonUIComponent));
			SceneUtil.Create("ReturnToBase", screen.transform, typeof(RectTransform), typeof(Image), typeof(PauseScreenReturnToBaseButtonUIComponent));
			SceneUtil.Create("PauseButton", screen.transform, typeof(RectTransform), typeof(Image), typeof(PauseScreenPauseButtonUIComponent));
		}

		//! The result screen plays its figures on its own animator, whose clips the host plays (ResultScreenClip); each
		//! star's animator holds its star's image, hidden until the star is shown (the other parts are created blank by
		//! their IDs). Its objective texts are the language file's.
		static void AddResultScreen(Transform root)
		{
			GameObject screen = SceneUtil.Create("ResultScreen", root, typeof(RectTransform), typeof(Animator));
			foreach (string star in _StarAnimators)
				SceneUtil.Create("star", SceneUtil.Create(star, screen.transform, typeof(RectTransform), typeof(Animator)).transform, typeof(RectTransform), typeof(Image)).SetActive(false);
			ResultScreen resultScreen = screen.AddComponent<ResultScreen>();
			object animatorConfig = typeof(ResultScreen).GetField("_AnimatorConfig", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(resultScreen);
			SceneUtil.Set(animatorConfig, "_Animator", screen.GetComponent<Animator>());
			object strings = typeof(ResultScreen).GetField("_Strings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(resultScreen);
			SceneUtil.Set(strings, "_SingleplayerFirstObjectiveString", new LocalisedString("RESULT_FIRST_OBJECTIVE"));
			SceneUtil.Set(strings, "_SingleplayerSecondObjectiveString", new LocalisedString("RESULT_SECOND_OBJECTIVE"));
			SceneUtil.Set(strings, "_MultiplayerObjectiveString", new LocalisedString("RESULT_MULTIPLAYER_OBJECTIVE"));
			screen.AddComponent<ResultScreenClip>();

			// The battle's stats: an entry per unit kind deployed and per commander ability used, with the number, copied from
			// its inactive template.
			GameObject statsRow = SceneUtil.Create("BattleStats", screen.transform, typeof(RectTransform));
			BattleStatsIndicator stats = statsRow.AddComponent<BattleStatsIndicator>();
			SetPart(stats, typeof(BattleStatsIndicator), "_IndicatorParent", statsRow.transform);
			GameObject unitTemplate = SceneUtil.Create("UnitStats", screen.transform, typeof(RectTransform));
			unitTemplate.SetActive(false);
			BattleStatsUnitIndicator unit = unitTemplate.AddComponent<BattleStatsUnitIndicator>();
			SetPart(unit, typeof(BattleStatsElementIndicatorBase), "_UsageCountText", SceneUtil.Create("Count", unitTemplate.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			GameObject abilityTemplate = SceneUtil.Create("AbilityStats", screen.transform, typeof(RectTransform));
			abilityTemplate.SetActive(false);
			BattleStatsCommanderAbilityIndicator ability = abilityTemplate.AddComponent<BattleStatsCommanderAbilityIndicator>();
			SetPart(ability, typeof(BattleStatsElementIndicatorBase), "_UsageCountText", SceneUtil.Create("Count", abilityTemplate.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			SceneUtil.Set(stats, "_IndicatorPrefabs", new System.Collections.Generic.List<BattleStatsElementIndicatorBase> { unit, ability });

			// The player's victory points (a multiplayer battle pays them), faded out while a restrictive screen is up.
			Transform victoryPoints = SceneUtil.Create("VictoryPoints", screen.transform, typeof(RectTransform), typeof(VictoryPointsIndicator)).transform;
			Transform fade = SceneUtil.Create("victory_points_indicator_transition", victoryPoints, typeof(RectTransform), typeof(AlphaScreenTransition)).transform;
			StatusBarIntegerValueIndicatorUI value = SceneUtil.Create("victory_points_indicator", fade, typeof(RectTransform), typeof(StatusBarIntegerValueIndicatorUI)).GetComponent<StatusBarIntegerValueIndicatorUI>();
			object label = typeof(StatusBarIntegerValueIndicatorUI).GetField("_GuiObjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(value);
			SceneUtil.Set(label, "_ValueLabel", SceneUtil.Create("Value", value.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
		}

		//! The result screen's clips (art: blank clips of no length), as their animation events do: once the screen opens,
		//! its main clip shows each figure when the one before it is displayed (the animator's bools; after fast-forward
		//! without waiting), then the objectives and the stars, and enables the buttons (ending fast-forward) once the
		//! figures and the stars are displayed; a won star's clip shows its star and reports it.
		class ResultScreenClip : MonoBehaviour
		{
			int _Step;

			void Update()
			{
				if (GetComponent<ResultScreen>().IsOpenedOrOpening)
					while (_Step < 6 && Play(_Step))
						_Step++;
			}

			//! Plays the clip's part for the step; false while the step waits.
			bool Play(int step)
			{
				ResultScreen screen = GetComponent<ResultScreen>();
				Animator animator = GetComponent<Animator>();
				bool fastForward = animator.GetBool("fast_forward");
				bool resourcesShown = !animator.GetBool("resources_gained") || animator.GetBool("resources_gain_displayed");
				switch (step)
				{
					case 0:
						screen.Animator_DisableButtons();
						screen.Animator_DisplayMissionDurationValue();
						return true;
					case 1:
						if (!animator.GetBool("mission_duration_displayed") && !fastForward) return false;
						screen.Animator_DisplayDeployedInjuredSoldiersValue();
						return true;
					case 2:
						if (!animator.GetBool("deployed_injured_soldiers_displayed") && !fastForward) return false;
						screen.Animator_DisplaySoftCurrencyGainValue();
						return true;
					case 3:
						if (!animator.GetBool("soft_currency_gain_displayed") && !fastForward) return false;
						if (animator.GetBool("resources_gained")) screen.Animator_DisplayResourcesCurrencyGainValue();
						return true;
					case 4:
						if (!resourcesShown && !fastForward) return false;
						if (animator.GetBool("is_multiplayer")) screen.Animator_DisplayVictoryPointsGainValue();
						screen.Animator_DisplayPrimaryObjectiveResult();
						screen.Animator_DisplaySecondaryObjectiveResult();
						screen.Animator_DisplayStars();
						return true;
					default:
						foreach (string name in _StarAnimators)
						{
							Animator star = transform.Find(name).GetComponent<Animator>();
							if (!star.GetBool("display_star")) continue;
							star.ResetTrigger("display_star");
							if (!star.GetBool("star_gained")) continue;
							star.transform.Find("star").gameObject.SetActive(true);
							screen.Animator_StarDisplayed();
						}
						if (!animator.GetBool("stars_displayed") || !animator.GetBool("mission_duration_displayed") || !animator.GetBool("deployed_injured_soldiers_displayed")
							|| !animator.GetBool("soft_currency_gain_displayed") || !resourcesShown) return false;
						screen.Animator_EnableButtons();
						screen.Animator_DisableFastForward();
						return true;
				}
			}
		}

		//! Sets a field of the behaviour's serialized _UIComponents struct.
		static void SetPart(Component target, Type declaring, string part, object value)
		{
			FieldInfo field = declaring.GetField("_UIComponents", BindingFlags.Instance | BindingFlags.NonPublic);
			object parts = field.GetValue(target);
			SceneUtil.Set(parts, part, value);
			field.SetValue(target, parts);
		}
	}
}
