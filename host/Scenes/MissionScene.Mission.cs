// Mission scene, missions part: the combat of the mission chosen at the headquarters. The camera looks down on a 20 x 8
// grid of 1 m cells from the origin; the scene controller's object holds the objective, soldier and cover managers and
// is where the player's soldiers enter; the player wins by taking a soldier across the finish line at x = 18; the
// defender holds a power supply, two turrets and a mine (prefabs in Resources/Prefabs); the screens are the HUD with a
// spawn button per unit kind and a button per commander ability (made from their templates), pause, result (with the
// battle's stats), fade and message box. The units' prefabs are what the game data refers to; a data handler without one
// gets its prefab here.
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

		static partial void AddMission()
		{
			// The app keeps its mission controller across scenes; a mission scene started on its own gets one.
			if (MissionController.Get() == null)
				SceneUtil.Create("MissionController", null, typeof(MissionController));
			if (EventSystem.current == null)
				SceneUtil.Create("EventSystem", null, typeof(EventSystem));
			UsePrefabs();

			GameObject cameraObject = SceneUtil.Create("Main Camera", null, typeof(Camera), typeof(CombatCameraController));
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(10f, 20f, 4f);
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			SceneUtil.Create("Grid", null, typeof(Our.Grid), typeof(GridVisualizationLayerCommanderAbility));

			GameObject controller = SceneUtil.Create("CombatSceneController", null, typeof(CombatSceneController), typeof(ObjectiveManager),
				typeof(SoldierManager), typeof(CoverManager), typeof(EffectsManager));
			controller.transform.position = new Vector3(0.5f, 0f, 4.5f);

			GameObject finishLine = SceneUtil.Create("FinishLine", null, typeof(FinishLineObjective));
			finishLine.tag = "Objective";
			finishLine.transform.position = new Vector3(18f, 0f, 4f);
			FinishLineObjective objective = finishLine.GetComponent<FinishLineObjective>();
			objective._ForTeam = Team.Friendly;
			objective._RequiredForMissionSuccess = true;

			AddEmplacement("PowerSupply", "Prefabs/BasicGenerator", 15, 4);
			AddEmplacement("TurretNorth", "Prefabs/TurretMachinegun", 13, 6);
			AddEmplacement("TurretSouth", "Prefabs/TurretMachinegun", 13, 2);
			AddEmplacement("Mine", "Prefabs/TrapMine", 9, 1);

			Transform root = SceneUtil.Create("UIRoot", null, typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform;
			foreach (Type screen in new[] { typeof(FadeScreen), typeof(MessageBoxScreen) })
				SceneUtil.Create(screen.Name, root, typeof(RectTransform), screen);
			AddGameplayScreen(root);
			AddPauseScreen(root);
			AddResultScreen(root);
		}

		//! The prefabs the data handlers of the player's soldiers and covers refer to.
		static void UsePrefabs()
		{
			foreach (IPlayerSpawnableUnit unit in GameData.Get().GetAllDataHandlersOfType<IPlayerSpawnableUnit>().Values)
			{
				string prefix = unit is SoldierDataHandlerBase ? "Prefabs/Soldier" : "Prefabs/";
				if (unit.GetSpawnableUnitPrefab() == null)
					SceneUtil.Set(unit, "_SpawnPrefab", Resources.Load<GameObject>(prefix + ((GameDataHandlerBase)unit).GameDataTypeID));
			}
		}

		static void AddEmplacement(string name, string prefab, int cellX, int cellY)
		{
			Object.Instantiate(Resources.Load<GameObject>(prefab), new Vector3(cellX + 0.5f, 0f, cellY + 0.5f), Quaternion.identity).name = name;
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

			SceneUtil.Create("CommandPoints", screenObject.transform, typeof(RectTransform), typeof(Text), typeof(GameplayScreenCommandPointsUIComponent));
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
		}

		//! The result screen plays its figures on its own animator (its parts are created blank by their IDs).
		static void AddResultScreen(Transform root)
		{
			GameObject screen = SceneUtil.Create("ResultScreen", root, typeof(RectTransform), typeof(Animator));
			ResultScreen resultScreen = screen.AddComponent<ResultScreen>();
			object animatorConfig = typeof(ResultScreen).GetField("_AnimatorConfig", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(resultScreen);
			SceneUtil.Set(animatorConfig, "_Animator", screen.GetComponent<Animator>());

			// The battle's stats: an entry per unit kind deployed, with the number, copied from its inactive template.
			GameObject statsRow = SceneUtil.Create("BattleStats", screen.transform, typeof(RectTransform));
			BattleStatsIndicator stats = statsRow.AddComponent<BattleStatsIndicator>();
			SetPart(stats, typeof(BattleStatsIndicator), "_IndicatorParent", statsRow.transform);
			GameObject unitTemplate = SceneUtil.Create("UnitStats", screen.transform, typeof(RectTransform));
			unitTemplate.SetActive(false);
			BattleStatsUnitIndicator unit = unitTemplate.AddComponent<BattleStatsUnitIndicator>();
			SetPart(unit, typeof(BattleStatsElementIndicatorBase), "_UsageCountText", SceneUtil.Create("Count", unitTemplate.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			SceneUtil.Set(stats, "_IndicatorPrefabs", new System.Collections.Generic.List<BattleStatsElementIndicatorBase> { unit });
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
