using System;
using System.IO;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Missions through the game's own classes, in the host's scenes (offline save): from the base to the host's mission
	/// scene, a 20 x 8 grid of 1 m cells from the origin seen by a camera from above, the scene controller's object
	/// (objective, soldier and cover managers; the player's soldiers enter at cell 0,4), a finish line the player's
	/// soldiers must cross at x = 18, the defender's power supply at cell 15,4 with turrets at 13,2 and 13,6 and a mine at
	/// 9,1, and the HUD screen (the units' markers), gameplay, pause and result screens (the result with the battle's
	/// stats). A test adds the turrets it needs beside those.
	/// </summary>
	public class MissionTests
	{
		// A mission after the first (the first is the intro battle, see its own test).
		private const string MissionID = "1.2";

		public MissionTests()
		{
			Engine.Reset();
			// A player with a rifleman building, an arsenal and a cover factory, in the base.
			GameData data = GameData.Get();
			TestUtil.StartBase(new BuildingDataHandlerBase[] { data.RiflemanBuildingDataHandler, data.ArsenalBuildingDataHandler, data.Cover1x1BuildingDataHandler }
				.Select(building => (building.BuildingLevelSaveKey, 1)).ToArray());
		}

		static GameObject Place(string prefab, int cellX, int cellY)
		{
			return Object.Instantiate(Resources.Load<GameObject>(prefab), new Vector3(cellX + 0.5f, 0f, cellY + 0.5f), Quaternion.identity);
		}

		#region Helpers

		static void StartMission(string missionID = MissionID)
		{
			MissionController.Get().StartMission(missionID);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "mission" && CombatSceneController.Get() != null, 5f));
			Engine.Step();
		}

		//! The defender's turrets of the mission destroyed (their health taken), so that only what the test places shoots.
		static void KnockOutTurrets()
		{
			foreach (TurretBase turret in Object.FindObjectsOfType<TurretBase>())
				turret.TakeRawDamage(turret.MaxHealth);
			Engine.Step();
			Assert.Empty(Object.FindObjectsOfType<TurretBase>());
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

		static string TextOf(string path)
		{
			return GameObject.Find(path).GetComponent<Text>().text;
		}

		#endregion

		// The mission chosen at the headquarters is stored and its scene comes up with its grid and defenses.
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

		// A soldier dragged onto a free cell costs its command points, walks there, then on to the finish line: won.
		[Fact]
		public void DeployedSoldier_WalksAcrossTheFinishLine_AndTheMissionIsWon()
		{
			StartMission();
			float commandPoints = CombatSceneController.Get().CurrentCommandPoints;

			Soldier soldier = Deploy(4, 4);

			Assert.Equal(commandPoints - soldier.SoldierDataHandler.CurrentSoldierProperties._CommandPointsCost, CombatSceneController.Get().CurrentCommandPoints, 1);
			Assert.Equal(1, CombatSceneController.Get()._SoldiersDeployed);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 4, 4), 10f));

			KnockOutTurrets();
			soldier.Body.Brain.Impulses.MoveTo(Our.Grid.GetActiveGrid().GetCell(19, 4));
			Assert.True(Engine.RunUntil(() => CombatSceneController.Get().CurrentEndGameResult != null, 20f));
			Assert.Equal(EndGameResult.EndGameState.PlayerWon, CombatSceneController.Get().CurrentEndGameResult.EndState);
		}

		// From the HUD: a deployed soldier's button shows in the HUD screen; dragged onto a free cell it sends the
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

		// Ability: the aimed rifleman throws its grenade at the turret tapped next: the turret loses the grenade's
		// damage of the rifleman's data, and the soldier's ability order is done.
		[Fact]
		public void RiflemansGrenade_ThrownAtATurret_TakesItsDamage()
		{
			StartMission();
			Soldier soldier = Deploy(4, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 4, 4), 10f));
			TurretBase turret = GameObject.Find("TurretNorth").GetComponent<TurretBase>();
			float damage = ((SpecialAbilityExplosiveGrenadeData)soldier.SoldierDataHandler.CurrentSpecialAbilityData)._Damage;

			DragToCell(HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(soldier.GetComponentInChildren<HUDSoldierButton>().gameObject), 4, 4);
			Engine.Step();
			Engine.Click(GameObject.Find("UIRoot/HUDScreen/screen_transform_TurretNorthTarget/UnitButton(Clone)"));

			Assert.True(Engine.RunUntil(() => turret.Health < turret.MaxHealth, 5f));
			Assert.Equal(turret.MaxHealth - damage, turret.Health);
			Assert.True(Engine.RunUntil(() => soldier.ActionCentral.GetActiveAction<SoldierSpecialAbilityAction>() == null, 5f));
		}

		// A taunt: the machine gunner's ability used on a turret makes it shoot the machine gunner, not the closer rifleman.
		[Fact]
		public void MachineGunnersTaunt_MakesTheTurretShootIt()
		{
			StartMission();
			KnockOutTurrets();
			TurretBase turret = Place("Prefabs/TurretMachinegun", 14, 4).GetComponent<TurretBase>();
			Soldier rifleman = Deploy(12, 4);
			GameData.Get().MachineGunnerDataHandler.LevelModifier = 1;
			Soldier gunner = SoldierManager.Get().SpawnSoldier(GameData.Get().MachineGunnerDataHandler.GetSpawnableUnitPrefab(), Team.Friendly);
			gunner.Body.Brain.Impulses.MoveTo(Our.Grid.GetActiveGrid().GetCell(11, 4));
			Assert.True(Engine.RunUntil(() => StandsOn(rifleman, 12, 4) && StandsOn(gunner, 11, 4), 10f));

			gunner.GetComponent<SoldierSpecialAbilityHandler>().UseSpecialAbility(turret);
			Assert.True(Engine.RunUntil(() => turret.ActionCentral.GetActiveAction<EffectOverTimeTaunted>() != null, 5f));
			float riflemanHealth = rifleman.Health;

			Assert.True(Engine.RunUntil(() => gunner.Health < gunner.MaxHealth, 5f));
			Assert.Equal(riflemanHealth, rifleman.Health);
		}

		// The result gives the stars for the time taken, pays the reward for new stars only and keeps the best result.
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
			KnockOutTurrets();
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
			KnockOutTurrets();
			TurretBase turret = Place("Prefabs/TurretMachinegun", 14, 4).GetComponent<TurretBase>();
			Soldier soldier = Deploy(11, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 11, 4), 10f));

			DragToCell(Button<GameplayScreenCommanderAbilityButtonUIComponent>(b => ((GameObject)GetField(b, "_AbilityPrefab")).GetComponent<CommanderAbilitySabotage>() != null), 14, 4);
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

		// Figures: after a win the result screen shows the battle's time, the units deployed (each kind with its number),
		// the coins and scrap won and its stars; fast-forward hides its button and shows the rest at once.
		[Fact]
		public void ResultScreen_AfterAWin_ShowsTheBattlesFigures()
		{
			MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindMissionData(MissionID);
			GameSaveController.Get().SetInt(GameData.Get().Cover1x1DataHandler.GetCreatedCoversCountSaveKey(), 1);
			StartMission();
			Deploy(2, 4);
			Engine.Run(Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Soldier)._Cooldown + 0.1f);
			Deploy(2, 5);
			DragToCell(Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Cover), 6, 2);
			ObjectiveManager.Get().MissionEnded(true);
			Assert.True(Engine.RunUntil(() => ResultScreen.Get().IsOpenedOrOpening, 5f));
			Engine.Step();
			BattleStatsUnitIndicator[] shown = GameObject.Find("ResultScreen/BattleStats").GetComponentsInChildren<BattleStatsUnitIndicator>();
			Assert.Equal(new[] { "2", "1" }, shown.Select(entry => entry.GetComponentInChildren<Text>().text));

			// The figures not yet begun count up together, each within a second.
			Engine.Click(GameObject.Find("UIRoot/ResultScreen/fast_forward_button"));
			Engine.Run(1.5f);

			Assert.Null(GameObject.Find("UIRoot/ResultScreen/fast_forward_button"));
			Assert.Equal(TimeUtils.FormatStaticTime(CombatSceneController.Get().GetCurrentMissionTimeSeconds()), TextOf("UIRoot/ResultScreen/mission_duration_label"));
			Assert.Equal("2/0", TextOf("UIRoot/ResultScreen/deployed_injured_soldiers_label"));
			Assert.Equal(mission.RewardPool._Coins.ToString(), TextOf("UIRoot/ResultScreen/soft_currency_gain_label"));
			Assert.Equal(mission.RewardPool._Resources.ToString(), TextOf("UIRoot/ResultScreen/resources_gain_label"));
			Assert.Equal(3, GameObject.Find("UIRoot/ResultScreen").GetComponentsInChildren<Image>().Count(star => star.name == "star"));
			Assert.Equal(Localisation.Get().GetString("RESULT_FIRST_OBJECTIVE"), TextOf("UIRoot/ResultScreen/first_objective_text"));
		}

		// Leaving a mission with soldiers on the field: their HUD buttons go before the grid they reach, nothing throws.
		[Fact]
		public void LeavingAMission_WithSoldiersAlive_LogsNoException()
		{
			StartMission();
			Soldier soldier = Deploy(4, 4);
			Assert.True(Engine.RunUntil(() => StandsOn(soldier, 4, 4), 10f));

			var log = new StringWriter();
			TextWriter console = Console.Error;
			Console.SetError(log);
			try
			{
				MissionController.Get().LeaveMission();
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "military_base", 5f));
			}
			finally
			{
				Console.SetError(console);
			}
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// The commander abilities' buttons show their abilities' icons (from the arsenal's data).
		[Fact]
		public void CommanderAbilityButtons_ShowTheirIcons()
		{
			StartMission();

			Assert.All(Object.FindObjectsOfType<GameplayScreenCommanderAbilityButtonUIComponent>(), button => Assert.NotNull(button.GetComponent<Image>().overrideSprite));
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

		// Intro: the first mission is the intro battle, which its tutorial runs through: a new player's riflemen and
		// covers fight at level 1 (the 1x2 cover without its building), every spawn button deploys with none in stock; back
		// in the base the levels are the buildings' again.
		[Fact]
		public void FirstMission_IsTheIntroBattle_WithLevelOneUnitsNotUsedUp()
		{
			CoverDataHandlerBase cover1x2 = GameData.Get().Cover1x2DataHandler;
			Assert.False(cover1x2.IsSpawnableUnitAvailable);

			StartMission(GameData.Get().MissionDatabaseHandler.FindMissionData(m => true).MissionID);
			Assert.True(TutorialFlowController.TutorialRunning);
			Assert.True(cover1x2.IsSpawnableUnitAvailable);
			GameplayScreenSpawnButtonUIComponent[] buttons = Object.FindObjectsOfType<GameplayScreenSpawnButtonUIComponent>();
			Assert.Equal(2, buttons.Count(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Cover));
			Assert.All(buttons, b => Assert.True(b.RemainingUnits >= 1));

			MissionController.Get().LeaveMission();
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "military_base", 5f));
			Assert.False(cover1x2.IsSpawnableUnitAvailable);
			Assert.False(TutorialFlowController.TutorialRunning);
		}

		// The intro tutorial ends with its battle, whose result is recorded: a replay of the first mission is a battle like
		// the others, which uses the player's riflemen up.
		[Fact]
		public void IntroTutorial_EndsWithItsBattle_AndAReplayUsesRiflemenUp()
		{
			StartMission(GameData.Get().MissionDatabaseHandler.FindMissionData(m => true).MissionID);
			ObjectiveManager.Get().MissionEnded(true);
			Assert.True(Engine.RunUntil(() => ResultScreen.Get().IsOpenedOrOpening && !TutorialFlowController.TutorialRunning, 5f));

			CombatSceneController first = CombatSceneController.Get();
			App.Get().RestartLevel();
			Assert.True(Engine.RunUntil(() => CombatSceneController.Get() != null && CombatSceneController.Get() != first, 5f));
			Engine.Step();
			Assert.False(TutorialFlowController.TutorialRunning);
			GameplayScreenSpawnButtonUIComponent button = Button<GameplayScreenSpawnButtonUIComponent>(b => b._Type == GameplayScreenSpawnButtonUIComponent.ButtonType.Soldier);
			int remaining = button.RemainingUnits;
			Deploy(2, 4);
			Assert.Equal(remaining - 1, button.RemainingUnits);
		}
	}
}
