using System;
using System.Linq;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Missions through the game's own classes: the app's objects as scene 1 holds them (offline save), the base scene,
	/// and the mission scene built as the host builds it: a 20 x 8 grid of 1 m cells from the origin seen by a camera
	/// from above, the scene controller's object (objective, soldier and cover managers; the player's soldiers enter
	/// at cell 0,4), a finish line the player's soldiers must cross at x = 18, a power supply at cell 15,4, and the HUD
	/// screen (the units' markers), gameplay, pause and result screens (the result with the battle's stats). Each test adds the turrets it needs.
	/// </summary>
	public class MissionTests
	{
		private const string MissionID = "1.1";

		public MissionTests()
		{
			Engine.Reset();
			Engine.RegisterScene(2, "military_base", () => AddScreens(new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform));
			Engine.RegisterScene(3, "mission", BuildMissionScene);

			// A player with a rifleman building, an arsenal and a cover factory (the save read when the data starts).
			GameData data = GameData.Get();
			foreach (BuildingDataHandlerBase building in new BuildingDataHandlerBase[] { data.RiflemanBuildingDataHandler, data.ArsenalBuildingDataHandler, data.Cover1x1BuildingDataHandler })
				PlayerPrefs.SetString(building.BuildingLevelSaveKey, "1");

			// The app's object keeps the mission controller and the analytics sender across scenes.
			new GameObject("App", typeof(App), typeof(MissionController), typeof(AnalyticsEventSender));
			new GameObject("GameSaveController", typeof(GameSaveController));
			foreach (Type service in new[] { typeof(ActionScheduler), typeof(DebugManager), typeof(GameController), typeof(Cloud), typeof(AnalyticsController) })
				new GameObject(service.Name, service);
			SceneManager.LoadScene("military_base");
			Engine.Step();
		}

		#region Scenes

		static void AddScreens(Transform root)
		{
			new GameObject("EventSystem", typeof(EventSystem));
			foreach (Type screen in new[] { typeof(FadeScreen), typeof(MessageBoxScreen) })
				new GameObject(screen.Name, typeof(RectTransform), screen).transform.SetParent(root, false);
		}

		static void BuildMissionScene()
		{
			foreach (IPlayerSpawnableUnit unit in GameData.Get().GetAllDataHandlersOfType<IPlayerSpawnableUnit>().Values)
				if (unit.GetSpawnableUnitPrefab() == null)
					SetField(unit, "_SpawnPrefab", Resources.Load<GameObject>((unit is SoldierDataHandlerBase ? "Prefabs/Soldier" : "Prefabs/") + ((GameDataHandlerBase)unit).GameDataTypeID));

			GameObject cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(CombatCameraController));
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(10f, 20f, 4f);
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			new GameObject("Grid", typeof(Our.Grid), typeof(GridVisualizationLayerCommanderAbility), typeof(GridVisualizationLayerSpecialAbility));
			GameObject controller = new GameObject("CombatSceneController", typeof(CombatSceneController), typeof(ObjectiveManager),
				typeof(SoldierManager), typeof(CoverManager), typeof(EffectsManager));
			controller.transform.position = new Vector3(0.5f, 0f, 4.5f);

			GameObject finishLine = new GameObject("FinishLine", typeof(FinishLineObjective));
			finishLine.tag = "Objective";
			finishLine.transform.position = new Vector3(18f, 0f, 4f);
			finishLine.GetComponent<FinishLineObjective>()._ForTeam = Team.Friendly;
			finishLine.GetComponent<FinishLineObjective>()._RequiredForMissionSuccess = true;

			Transform root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot)).transform;
			Child("HUDScreen", root).AddComponent<HUDScreen>();
			AddScreens(root);
			Place("Prefabs/BasicGenerator", 15, 4);

			GameObject gameplay = Child("GameplayScreen", root);
			GameplayScreen screen = gameplay.AddComponent<GameplayScreen>();
			GameObject spawn = ButtonTemplate("SpawnButton", gameplay.transform);
			GameplayScreenSpawnButtonUIComponent spawnButton = spawn.AddComponent<GameplayScreenSpawnButtonUIComponent>();
			SetField(spawnButton, "_BackgroundIcon", spawn.transform.Find("Background").GetComponent<Image>());
			SetField(spawnButton, "_CPCostText", spawn.transform.Find("Cost").GetComponent<Text>());
			SetField(spawnButton, "_RemainingUnitsText", spawn.transform.Find("Cost").GetComponent<Text>());
			SetField(screen, "_SpawnButtonTemplate", spawnButton);
			GameObject ability = ButtonTemplate("AbilityButton", gameplay.transform);
			GameplayScreenCommanderAbilityButtonUIComponent abilityButton = ability.AddComponent<GameplayScreenCommanderAbilityButtonUIComponent>();
			SetField(abilityButton, "_BackgroundIcon", ability.transform.Find("Background").GetComponent<Image>());
			SetField(abilityButton, "_CPCostText", ability.transform.Find("Cost").GetComponent<Text>());
			SetField(screen, "_CommanderAbilityButtonTemplate", abilityButton);
			SetField(screen, "_CommanderAbilityPrefabs", new System.Collections.Generic.List<GameObject> { Resources.Load<GameObject>("Prefabs/CommanderAbilitySabotage") });
			Child("PauseButton", gameplay.transform).AddComponent<GameplayScreenPauseButtonUIComponent>();

			GameObject pause = Child("PauseScreen", root);
			pause.AddComponent<PauseScreen>();
			Child("Resume", pause.transform).AddComponent<PauseScreenResumeButtonUIComponent>();
			Child("Restart", pause.transform).AddComponent<PauseScreenRestartButtonUIComponent>();
			Child("ReturnToBase", pause.transform).AddComponent<PauseScreenReturnToBaseButtonUIComponent>();

			GameObject result = Child("ResultScreen", root);
			result.AddComponent<Animator>();
			ResultScreen resultScreen = result.AddComponent<ResultScreen>();
			SetField(GetField(resultScreen, "_AnimatorConfig"), "_Animator", result.GetComponent<Animator>());
			GameObject statsRow = Child("BattleStats", result.transform);
			BattleStatsIndicator stats = statsRow.AddComponent<BattleStatsIndicator>();
			SetPart(stats, "_IndicatorParent", statsRow.transform);
			GameObject unitTemplate = Child("UnitStats", result.transform);
			unitTemplate.SetActive(false);
			BattleStatsUnitIndicator unitStats = unitTemplate.AddComponent<BattleStatsUnitIndicator>();
			SetPart(unitStats, "_UsageCountText", Child("Count", unitTemplate.transform).AddComponent<Text>());
			SetField(stats, "_IndicatorPrefabs", new System.Collections.Generic.List<BattleStatsElementIndicatorBase> { unitStats });
		}

		//! A field of the behaviour's serialized _UIComponents struct.
		static void SetPart(Component target, string name, object value)
		{
			object parts = GetField(target, "_UIComponents");
			SetField(parts, name, value);
			SetField(target, "_UIComponents", parts);
		}

		static GameObject Child(string name, Transform parent)
		{
			GameObject child = new GameObject(name, typeof(RectTransform));
			child.transform.SetParent(parent, false);
			return child;
		}

		static GameObject ButtonTemplate(string name, Transform parent)
		{
			GameObject button = Child(name, parent);
			button.SetActive(false);
			button.AddComponent<Image>();
			Child("Background", button.transform).AddComponent<Image>();
			Child("Cost", button.transform).AddComponent<Text>();
			return button;
		}

		static GameObject Place(string prefab, int cellX, int cellY)
		{
			return Object.Instantiate(Resources.Load<GameObject>(prefab), new Vector3(cellX + 0.5f, 0f, cellY + 0.5f), Quaternion.identity);
		}

		static object GetField(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(name);
		}

		#endregion

		#region Helpers

		static void StartMission()
		{
			MissionController.Get().StartMission(MissionID);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "mission" && CombatSceneController.Get() != null, 5f));
			Engine.Step();
		}

		static Vector2 ScreenPointOf(int cellX, int cellY)
		{
			return Camera.main.WorldToScreenPoint(Our.Grid.GetActiveGrid().GetCellWorldPos(cellX, cellY));
		}

		static T Button<T>(Func<T, bool> match) where T : Component
		{
			return Object.FindObjectsOfType<T>().First(match);
		}

		//! Presses the button, drags onto the cell (a frame for the preview to follow), releases there.
		static void DragToCell<T>(T button, int cellX, int cellY) where T : IPointerDownHandler, IDragHandler, IPointerUpHandler
		{
			var data = new PointerEventData(EventSystem.current) { position = ScreenPointOf(cellX, cellY) };
			button.OnPointerDown(data);
			button.OnDrag(data);
			Engine.Step();
			button.OnPointerUp(data);
		}

		//! A rifleman (the player's only soldier kind) dragged from its spawn button onto the cell.
		static Soldier Deploy(int cellX, int cellY)
		{
			GameplayScreenSpawnButtonUIComponent button = Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Soldier);
			DragToCell(button, cellX, cellY);
			return SoldierManager.Get().AllSoldiers.Last();
		}

		static bool StandsOn(Soldier soldier, int cellX, int cellY)
		{
			return soldier.CurrentCell == Our.Grid.GetActiveGrid().GetCell(cellX, cellY);
		}

		#endregion

		// J14: the mission chosen at the headquarters is stored and its scene comes up with its grid and defenses.
		[Fact]
		public void StartMission_LoadsItsSceneWithGridDefensesAndCommandPoints()
		{
			StartMission();

			Assert.Equal(MissionID, GameSaveController.Get().GetString("missions/LastPlayedMissionID", ""));
			Assert.Equal(MissionID, MissionController.Get().CurrentMissionData.MissionID);
			Assert.True(Our.Grid.GetActiveGrid().GetCell(15, 4).HasPowerSupply());
			Assert.Equal(GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints, CombatSceneController.Get().MaximumCommandPoints);
			Assert.True(GameplayScreen.Get().IsOpenedOrOpening);
		}

		// J15: a soldier dragged onto a free cell costs its command points, walks there, then on to the finish line: won.
		[Fact]
		public void DeployedSoldier_WalksAcrossTheFinishLine_AndTheMissionIsWon()
		{
			StartMission();
			float commandPoints = CombatSceneController.Get().CurrentCommandPoints;

			Soldier soldier = Deploy(4, 4);

			Assert.Equal(commandPoints - soldier.SoldierDataHandler.CurrentSoldierProperties._CommandPointsCost, CombatSceneController.Get().CurrentCommandPoints, 1);
			Assert.Equal(1, CombatSceneController.Get()._SoldiersDeployed);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 4, 4), 10f));

			soldier.Body.Brain.Impulses.MoveTo(Our.Grid.GetActiveGrid().GetCell(19, 4));
			Assert.True(Engine.RunUntil(() => CombatSceneController.Get().CurrentEndGameResult != null, 20f));
			Assert.Equal(EndGameResult.EndGameState.PlayerWon, CombatSceneController.Get().CurrentEndGameResult.EndState);
		}

		// J15 from the HUD: a deployed soldier's button shows in the HUD screen; dragged onto a free cell it sends the
		// soldier there, tapped it aims the soldier's special ability, which the enemy's power supply can be targeted by.
		[Fact]
		public void DeployedSoldiersHUDButton_DragMovesIt_TapAimsItsAbility()
		{
			StartMission();
			Soldier soldier = Deploy(4, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 4, 4), 10f));
			SoldierButtonHUDComponent button = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(soldier.GetComponentInChildren<HUDSoldierButton>().gameObject);
			Assert.True(button.transform.IsChildOf(HUDScreen.Get().transform) && button.gameObject.activeInHierarchy);

			DragToCell(button, 7, 2);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 7, 2), 10f));

			DragToCell(button, 7, 2);
			Engine.Step();
			Assert.Equal(soldier.GetComponent<SoldierSpecialAbilityHandler>(), CombatSceneController.Get().ActiveSpecialAbility);
			Assert.True(Object.FindObjectOfType<PowerGeneratorBase>().IsTargetableByActiveAbility);
		}

		// J16: the result gives the stars for the time taken, pays the reward for new stars only and keeps the best result.
		[Fact]
		public void ResultScreen_GivesStarsForTheTime_AndRewardsOnlyNewStars()
		{
			MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindMissionData(MissionID);
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int coins = player.Coins;

			StartMission();
			Engine.Run(mission.TimeForSecondObjective + 1f);
			ObjectiveManager.Get().MissionEnded(true);
			Assert.True(Engine.RunUntil(() => ResultScreen.Get().IsOpenedOrOpening, 5f));

			Assert.Equal(2, mission.GetPlayerStarResult());
			int firstReward = player.Coins - coins;
			Assert.Equal(mission.CalculateRewardForStars(2)._Coins, firstReward);

			// Again, faster: only the third star is paid.
			coins = player.Coins;
			CombatSceneController first = CombatSceneController.Get();
			App.Get().RestartLevel();
			Assert.True(Engine.RunUntil(() => CombatSceneController.Get() != null && CombatSceneController.Get() != first, 5f));
			Engine.Step();
			ObjectiveManager.Get().MissionEnded(true);
			Assert.True(Engine.RunUntil(() => ResultScreen.Get() != null && ResultScreen.Get().IsOpenedOrOpening, 5f));

			Assert.Equal(3, mission.GetPlayerStarResult());
			Assert.Equal(mission.RewardPool._Coins - firstReward, player.Coins - coins);
		}

		// Placement: a cover on free cells is paid and stands on the grid; one on a taken cell is refused and costs nothing.
		[Fact]
		public void CoverPlacement_FreeCellsCostCommandPoints_TakenCellCostsNothing()
		{
			CoverDataHandlerBase coverData = GameData.Get().Cover1x1DataHandler;
			GameSaveController.Get().SetInt(coverData.GetCreatedCoversCountSaveKey(), 2);
			StartMission();
			GameplayScreenSpawnButtonUIComponent button = Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Cover);
			float commandPoints = CombatSceneController.Get().CurrentCommandPoints;

			DragToCell(button, 6, 2);
			Cover cover = CoverManager.Get().AllCovers.Single();
			Assert.Equal(Cover.CoverState.PlacedActive, cover.GetState());
			Assert.True(Our.Grid.GetActiveGrid().GetCell(6, 2).HasCover());
			Assert.Equal(commandPoints - coverData.CurrentPlayerCoverProperties._CommandPointsCost, CombatSceneController.Get().CurrentCommandPoints, 0);
			Assert.Equal(1, coverData.RemainingUnits);

			Engine.Run(button._Cooldown + 0.1f);
			commandPoints = CombatSceneController.Get().CurrentCommandPoints;
			DragToCell(button, 15, 4);
			Engine.Step();
			Assert.Single(Object.FindObjectsOfType<Cover>());
			Assert.True(CombatSceneController.Get().CurrentCommandPoints >= commandPoints);
			Assert.Equal(1, coverData.RemainingUnits);
		}

		// Damage and death: a powered turret shoots a soldier in its range, who fires back, until the soldier dies.
		[Fact]
		public void PoweredTurret_ShootsSoldierInRange_UntilItDies()
		{
			StartMission();
			TurretBase turret = Place("Prefabs/TurretMachinegun", 14, 4).GetComponent<TurretBase>();
			SoldierDataHandlerBase rifleman = GameData.Get().RiflemanDataHandler;
			int remaining = rifleman.RemainingUnits;
			Soldier soldier = Deploy(11, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 11, 4), 10f));
			Assert.True(turret.HasPower());

			Assert.True(Engine.RunUntil(() => soldier.IsDead(), 30f));

			Assert.True(turret.Health < turret.MaxHealth);
			Assert.Equal(remaining - 1, rifleman.RemainingUnits);
			Assert.Equal(1, CombatSceneController.Get()._SoldiersKilled);
			Assert.False(Our.Grid.GetActiveGrid().GetCell(11, 4).HasSoldier());
			Assert.True(Engine.RunUntil(() => soldier == null, 10f));
		}

		// A player whose soldiers are all gone, with none left to deploy, has lost the mission.
		[Fact]
		public void NoSoldierLeftToDeploy_EndsTheMissionLost()
		{
			StartMission();
			SoldierDataHandlerBase rifleman = GameData.Get().RiflemanDataHandler;
			Soldier soldier = Deploy(2, 4);
			// The other riflemen were lost in earlier battles.
			while (rifleman.RemainingUnits > 1)
				rifleman.OnSoldierInjured();
			Engine.Run(1f);
			Assert.Null(CombatSceneController.Get().CurrentEndGameResult);

			soldier.TakeRawDamage(soldier.MaxHealth);

			Assert.True(Engine.RunUntil(() => CombatSceneController.Get().CurrentEndGameResult != null, 5f));
			Assert.Equal(EndGameResult.EndGameState.PlayerLost, CombatSceneController.Get().CurrentEndGameResult.EndState);
		}

		// A commander ability with an effect over time: sabotage shocks the turret, which holds fire until the shock ends.
		[Fact]
		public void Sabotage_ShocksTheTurret_WhichHoldsFireForItsDuration()
		{
			StartMission();
			TurretBase turret = Place("Prefabs/TurretMachinegun", 14, 4).GetComponent<TurretBase>();
			Soldier soldier = Deploy(11, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 11, 4), 10f));

			DragToCell(Button<GameplayScreenCommanderAbilityButtonUIComponent>(b => true), 14, 4);
			Assert.True(Engine.RunUntil(() => turret.IsShocked, 5f));
			float health = soldier.Health;
			Engine.Run(2f);
			Assert.True(turret.IsShocked);
			Assert.Equal(health, soldier.Health);

			Assert.True(Engine.RunUntil(() => !turret.IsShocked, 10f));
			Assert.True(Engine.RunUntil(() => soldier.Health < health, 5f));
		}

		// Pause stops the game's time and resume restarts it; restart reloads the mission; return to base leaves it.
		[Fact]
		public void PauseResumeRestartAndReturnToBase()
		{
			StartMission();

			Engine.Click(GameObject.Find("GameplayScreen/PauseButton"));
			Assert.True(PauseScreen.Get().IsOpenedOrOpening);
			Assert.Equal(0f, Time.timeScale);
			Engine.Click(GameObject.Find("PauseScreen/Resume"));
			Assert.Equal(1f, Time.timeScale);

			CombatSceneController first = CombatSceneController.Get();
			Engine.Click(GameObject.Find("GameplayScreen/PauseButton"));
			Engine.Click(GameObject.Find("PauseScreen/Restart"));
			Assert.True(Engine.RunUntil(() => CombatSceneController.Get() != null && CombatSceneController.Get() != first, 5f));
			Assert.Equal(1f, Time.timeScale);

			Engine.Step();
			Engine.Click(GameObject.Find("GameplayScreen/PauseButton"));
			Engine.Click(GameObject.Find("PauseScreen/ReturnToBase"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "military_base", 5f));
		}

		// The result screen shows each unit kind the player deployed in the battle with its number.
		[Fact]
		public void ResultScreen_ShowsTheUnitsDeployedInTheBattle()
		{
			GameSaveController.Get().SetInt(GameData.Get().Cover1x1DataHandler.GetCreatedCoversCountSaveKey(), 1);
			StartMission();
			Deploy(2, 4);
			Engine.Run(Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Soldier)._Cooldown + 0.1f);
			Deploy(2, 5);
			DragToCell(Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Cover), 6, 2);

			ObjectiveManager.Get().MissionEnded(true);
			Assert.True(Engine.RunUntil(() => ResultScreen.Get().IsOpenedOrOpening, 5f));

			BattleStatsUnitIndicator[] shown = GameObject.Find("ResultScreen/BattleStats").GetComponentsInChildren<BattleStatsUnitIndicator>();
			Assert.Equal(new[] { "2", "1" }, shown.Select(entry => entry.GetComponentInChildren<Text>().text));
		}

		// A soldier on the cell before a cover, on its side of it, takes cover there.
		[Fact]
		public void SoldierBesideACover_TakesCoverBehindIt()
		{
			GameSaveController.Get().SetInt(GameData.Get().Cover1x1DataHandler.GetCreatedCoversCountSaveKey(), 1);
			StartMission();
			DragToCell(Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Cover), 6, 4);
			Cover cover = CoverManager.Get().AllCovers.Single();

			Soldier soldier = Deploy(5, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 5, 4), 10f));

			Assert.Equal(cover, soldier.GetCurrentCover());
		}
	}
}
