using System;
using System.Collections.Generic;
using System.Linq;
using DalviVex;
using Gamajun.Web;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities.Concurrency;
using Xunit;
using static Game.Tests.TestUtil;
using Grid = Our.Grid;

namespace Game.Tests
{
	/// <summary>
	/// The defense editor of the base, matchmaking through the server stand-in and the attack on the opponent found, as
	/// the host's base scene and combat_multiplayer scene join them.
	/// </summary>
	public class DefenseTests : IDisposable
	{
		private const string MultiplayerScene = "combat_multiplayer";
		private const string TurretID = "TurretMachinegun";

		private readonly CloudServer _Server = new CloudServer();

		public DefenseTests()
		{
			_Server.Start();
			Engine.Reset();
		}

		public void Dispose()
		{
			TestUtil.Reset();
			_Server.Stop();
		}

		[Fact]
		public void Editor_PlacesOnFreeCellsWithinTheCommandPointsAndSavesTheLayout()
		{
			StartBase(false);
			EnterDefenseEditor();
			DefenseEditorSpawnButtonBase turretButton = SpawnButton(TurretID);

			// The headquarters give 10 command points; a machine-gun turret costs 3.
			Assert.Equal(10, (int)CombatSceneController.Get().CurrentCommandPoints);
			Drag(turretButton, 3, 2);
			Assert.Single(Turrets());
			Assert.Equal(7, (int)CombatSceneController.Get().CurrentCommandPoints);

			// A taken cell refuses the next one and costs nothing.
			Drag(turretButton, 3, 2);
			Assert.Single(Turrets());
			Assert.Equal(7, (int)CombatSceneController.Get().CurrentCommandPoints);

			Drag(turretButton, 6, 2);
			Drag(turretButton, 9, 2);
			Assert.Equal(1, (int)CombatSceneController.Get().CurrentCommandPoints);
			// One point left is not enough for another turret.
			Drag(turretButton, 12, 2);
			Assert.Equal(3, Turrets().Length);

			Engine.Click(DefenseEditorControls("SaveButton"));
			List<DefenseGrid.DefenseGridEmplacement> saved = DefenseGrid.DeserializeGridEmplacementsFromString(GameSaveController.Get().GetString("DefenseGrid/PlayerDefenses"));
			Assert.Equal(new[] { 3, 6, 9 }, saved.Select(e => e._CellIndexX).OrderBy(x => x));
			Assert.All(saved, e => Assert.Equal(TurretID, e._PlacementDataHandlerID));
		}

		[Fact]
		public void Editor_ReenteredSpendsTheSavedLayoutsPoints_AndPlacesNoMoreThanTheyCover()
		{
			StartBase(false);
			EnterDefenseEditor();
			// The mud trap (3 points) comes with the player's level, the rock obstacles (counted, no points) too.
			Assert.IsType<DefenseEditorSpawnButtonObstacle>(SpawnButton("ObstacleRock"));
			Drag(SpawnButton("TrapMud"), 2, 2);
			Drag(SpawnButton(TurretID), 4, 2);
			Engine.Click(DefenseEditorControls("SaveButton"));
			LeaveDefenseEditor();

			EnterDefenseEditor();

			Assert.Single(Turrets());
			Assert.Equal(4, (int)CombatSceneController.Get().CurrentCommandPoints);
			Drag(SpawnButton(TurretID), 6, 2);
			Drag(SpawnButton(TurretID), 8, 2);
			Assert.Equal(2, Turrets().Length);
			Assert.Equal(1, (int)CombatSceneController.Get().CurrentCommandPoints);
		}

		[Fact]
		public void Editor_LeftWithTooFewPoints_ReenteredPlacesAgain()
		{
			StartBase(false);
			EnterDefenseEditor();
			Drag(SpawnButton(TurretID), 4, 2);
			Drag(SpawnButton(TurretID), 6, 2);
			Drag(SpawnButton(TurretID), 8, 2);
			Assert.Equal(1, (int)CombatSceneController.Get().CurrentCommandPoints);
			LeaveDefenseEditor();

			// Nothing was saved: all the points are there again, and the palette spends them.
			EnterDefenseEditor();
			Drag(SpawnButton(TurretID), 4, 2);

			Assert.Single(Turrets());
			Assert.Equal(7, (int)CombatSceneController.Get().CurrentCommandPoints);
		}

		[Fact]
		public void PlacedRock_IsAnObstacleOnItsCell_WhichRefusesATurret_ThePreviewIsNeither()
		{
			StartBase(false);
			EnterDefenseEditor();
			GridCell cell = Grid.GetActiveGrid().GetCell(3, 2);
			var told = new List<string>();
			DefenseEditorController.Get().OnEmplacementUsageChanged += (id, current, max) => told.Add(id);

			Drag(SpawnButton("ObstacleRock"), 3, 2, () =>
			{
				Assert.Empty(ObstacleManager.Get().AllObstacles);
				Assert.True(cell.ObstacleLayer.IsEmpty());
				told.Clear();
			});
			GridActor rock = Assert.Single(ObstacleManager.Get().AllObstacles);
			Assert.Same(rock, cell.ObstacleLayer.GetActiveOccupier());
			Assert.Contains("ObstacleRock", told);

			Drag(SpawnButton(TurretID), 3, 2);
			Assert.Empty(Turrets());
			Assert.Equal(10, (int)CombatSceneController.Get().CurrentCommandPoints);
		}

		[Fact]
		public void PlacedRocks_CountAgainstTheirLimit_AndAreSavedLoadedAndClearedWithTheDefense()
		{
			StartBase(false);
			EnterDefenseEditor();
			Assert.Equal("3", RocksLeft());

			Drag(SpawnButton("ObstacleRock"), 3, 2);
			Assert.Equal("2", RocksLeft());
			Drag(SpawnButton("ObstacleRock"), 5, 2);
			Drag(SpawnButton("ObstacleRock"), 7, 2);
			Assert.Equal("0", RocksLeft());
			// The defense holds three at most.
			Drag(SpawnButton("ObstacleRock"), 9, 2);
			Assert.Equal(3, ObstacleManager.Get().AllObstacles.Count);

			Engine.Click(DefenseEditorControls("SaveButton"));
			LeaveDefenseEditor();
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<GridActor>());

			EnterDefenseEditor();
			Assert.Equal(new[] { 3, 5, 7 }, ObstacleManager.Get().AllObstacles.Select(r => Grid.GetActiveGrid().GetClosestCell(r.transform.position).CellIndexX).OrderBy(x => x));
			Assert.Equal("0", RocksLeft());
			Engine.Click(DefenseEditorControls("ClearButton"));
			Assert.Empty(ObstacleManager.Get().AllObstacles);
			Assert.Equal("3", RocksLeft());
		}

		[Fact]
		public void PlacedTurret_ItsHUDButtonShowsItsInfo_AndTappedAgainRemovesIt()
		{
			StartBase(false);
			EnterDefenseEditor();
			Drag(SpawnButton(TurretID), 4, 2);
			GameObject hudButton = Assert.Single(UnityEngine.Object.FindObjectsOfType<ArsenalButtonHUDComponent>()).gameObject;

			Engine.Click(hudButton);
			Assert.True(DefenseEditorEmplacementInfoScreen.Get().IsOpenedOrOpening);
			Assert.Equal("Machine Gun Turret", DefenseEditorEmplacementInfoScreen.Get().gameObject.FindGameObject("info_name").GetComponent<Text>().text);

			Engine.Click(hudButton);
			Engine.Step();
			Assert.Empty(Turrets());
			Assert.False(DefenseEditorEmplacementInfoScreen.Get().IsOpenedOrOpening);
		}

		[Fact]
		public void PlacedTurret_DraggedUpFromItsHUDButtonMovesToTheDropCell_DraggedSidewaysStays()
		{
			StartBase(false);
			EnterDefenseEditor();
			Drag(SpawnButton(TurretID), 4, 2);
			GameObject hudButton = Assert.Single(UnityEngine.Object.FindObjectsOfType<ArsenalButtonHUDComponent>()).gameObject;

			// Dragged upward from its HUD button it is picked up and dropped three cells higher, at no cost; sideways it stays.
			Engine.Drag(hudButton, MilitaryBaseCameraController.Get().Camera.WorldToScreenPoint(Grid.GetActiveGrid().GetCellWorldPos(4, 5)));
			Assert.Equal((4, 5), TurretCell());
			Assert.Equal(7, (int)CombatSceneController.Get().CurrentCommandPoints);
			Engine.Drag(hudButton, MilitaryBaseCameraController.Get().Camera.WorldToScreenPoint(Grid.GetActiveGrid().GetCellWorldPos(8, 5)));
			Assert.Equal((4, 5), TurretCell());

			Engine.Click(DefenseEditorControls("SaveButton"));
			LeaveDefenseEditor();
			EnterDefenseEditor();
			Assert.Equal((4, 5), TurretCell());
		}

		[Fact]
		public void StartBattle_PreviewsTheOtherUsersDefense_TheAttacksResultReachesBoth()
		{
			SaveOnServer("defender", "[{\"_PlacementDataHandlerID\":\"TurretMachinegun\",\"_CellIndexX\":5,\"_CellIndexY\":3},{\"_PlacementDataHandlerID\":\"ObstacleRock\",\"_CellIndexX\":5,\"_CellIndexY\":4}]");
			StartBase(true);
			EnterDefenseEditor();
			Engine.Click(DefenseEditorControls("SaveButton"));

			// Matchmaking finds the defender, whose turret stands on the grid at its level.
			Engine.Click(DefenseEditorControls("StartBattleButton"));
			Assert.True(WaitUntil(() => DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening));
			Engine.Step();
			TurretBase turret = Assert.Single(Turrets());
			GridCell cell = Grid.GetActiveGrid().GetClosestCell(turret.transform.position);
			Assert.Equal((5, 3), (cell.CellIndexX, cell.CellIndexY));
			Assert.Equal(2, turret.CachedTurretProperties._Level);

			Engine.Click(DefenseEditorPreviewOpponentScreen.Get().gameObject.FindGameObject("AttackButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == MultiplayerScene, 5f));
			Engine.Step();
			MultiplayerCombatSceneController combat = MultiplayerCombatSceneController.Get();
			Assert.False(combat.IsEvaluationOnly);
			Assert.Single(Turrets());
			// The defender's rock stands on its cell.
			GridCell rockCell = Grid.GetActiveGrid().GetCell(5, 4);
			Assert.Same(rockCell.ObstacleLayer.GetActiveOccupier(), Assert.Single(ObstacleManager.Get().AllObstacles));

			// The attacker wins, having destroyed the one emplacement, which is the loot.
			Turrets()[0].TakeRawDamage(Turrets()[0].MaxHealth);
			combat.GetComponent<ActionCentral>().DoAction(MissionEndAction.Create(new EndGameResult { EndState = EndGameResult.EndGameState.PlayerWon }));
			int coins = GameData.Get().PlayerDataHandler.Coins;
			Assert.True(WaitUntil(() => ResultScreen.Get().IsOpenedOrOpening));
			Assert.Equal((1, 3), (combat.ServerBattleResult.max, combat.ServerBattleResult.stars));
			Assert.True(combat.ServerBattleResult.coins > 0);
			Assert.Equal(coins + combat.ServerBattleResult.coins, GameData.Get().PlayerDataHandler.Coins);
			// No restart (there is no opponent to restart against); next takes the attacker back to the base.
			Assert.False(ResultScreen.Get().gameObject.FindGameObject("restart_button").activeInHierarchy);
			Button next = ResultScreen.Get().gameObject.FindGameObject("next_button").GetComponent<Button>();
			Assert.True(WaitUntil(() => next.interactable));
			Engine.Click(next.gameObject);
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == Host.BaseScene.Name, 5f));

			// The defender's game, when it next starts, shows the battle as a war report.
			int looted = combat.ServerBattleResult.coins;
			string attacker = Cloud.Get().AuthenticatedUser.UserID;
			Engine.Reset();
			Host.Program.RegisterScenes();
			// The host's scene 1 on the cloud save, its Play Games user the defender.
			Engine.RegisterScene(1, "app_root", () => { Host.Scene1.Build(); GooglePlayGames.PlayGamesPlatform.SetDebugUser("defender", "Defender"); });
			SceneManager.LoadScene(1);
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			WebMessageMPResult report = Assert.IsType<WebMessageMPResult>(Assert.Single(StandardWebMessagesController.Get().AllMessages));
			Assert.False(report._SuccessfullDefense);
			Assert.Equal(looted, report._LostResources._Coins);
			// Its intelligence screen lists the report, and the attacker's victory points on the leaderboard.
			IntelligenceScreen.Get().OpenScreen();
			Assert.Equal("ID:" + attacker + " attacked your base and won. Lost: " + looted + " coins, " + report._LostResources._Resources + " scrap", IntelligenceRows("reports_root").Single());
			Assert.True(WaitUntil(() => IntelligenceRows("leaderboard_root").Any()));
			Assert.Matches("^1\\. " + attacker + @" \(level \d+\): 30 victory points$", IntelligenceRows("leaderboard_root").Single());
		}

		[Fact]
		public void Evaluate_SpendsOneHardCurrencyOnACombatAgainstTheOwnDefense()
		{
			PlayerPrefs.SetString("DefenseGrid/PlayerDefenses", "[{\"_PlacementDataHandlerID\":\"TurretMachinegun\",\"_CellIndexX\":4,\"_CellIndexY\":5}]");
			StartBase(false, ("PlayerData/HardCurrency", 5));
			EnterDefenseEditor();

			Engine.Click(DefenseEditorControls("EvaluateButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == MultiplayerScene, 5f));
			Engine.Step();

			Assert.Equal(4, GameData.Get().PlayerDataHandler.HardCurrency);
			Assert.True(MultiplayerCombatSceneController.Get().IsEvaluationOnly);
			// The mission clock switches to its multiplayer layout.
			Assert.True(UnityEngine.Object.FindObjectOfType<GameplayTimeProgressIndicator>().gameObject.FindGameObject("indicator_animator").GetComponent<Animator>().GetBool("is_multiplayer"));
			GridCell cell = Grid.GetActiveGrid().GetClosestCell(Assert.Single(Turrets()).transform.position);
			Assert.Equal((4, 5), (cell.CellIndexX, cell.CellIndexY));
		}

		[Fact]
		public void StartBattle_WithNoOtherDefenseOnTheServer_SaysSoAndStaysInTheEditor()
		{
			StartBase(true);
			EnterDefenseEditor();
			Engine.Click(DefenseEditorControls("SaveButton"));

			Engine.Click(DefenseEditorControls("StartBattleButton"));
			Assert.True(WaitUntil(() => MessageBoxScreen.Get().IsOpenedOrOpening));
			Engine.Run(1f);

			Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
			Assert.True(DefenseEditorEditScreen.Get().IsOpenedOrOpening);
			Assert.False(DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening);
		}

		[Fact]
		public void Editor_LeftWithNoDefenseSavedAndNothingChanged_AsksNothing()
		{
			StartBase(false);
			EnterDefenseEditor();

			Engine.Click(DefenseEditorControls("BaseMapButton"));
			Engine.Run(1f);

			Assert.False(MessageBoxScreen.Get().IsOpenedOrOpening);
			Assert.Equal(MilitaryBaseController.MilitaryBaseMode.MilitaryBase, MilitaryBaseController.Get().BaseMode);
		}

		#region Helpers
		//! The host's scenes up to the base (with the defense editor); the player has built the workshop and, in it, the
		//! machine-gun turret up to level 2. Online, the save is on the cloud (the host's --cloud) and scene 1's Play Games
		//! user signs in (the attacker).
		private void StartBase(bool online, params (string key, int value)[] save)
		{
			if (!online)
			{
				TestUtil.StartBase(save.Concat(new[] { ("Workshop/BuildingLevel", 1), ("Emplacement/" + TurretID + "/Level", 2) }).ToArray());
				return;
			}
			SaveOnServer(Host.Scene1.PlayGamesUserID, "[]");
			TestUtil.StartApp(_Server);
			Assert.True(WaitUntil(() => Application.loadedLevelName == Host.BaseScene.Name));
			Engine.Step();
		}

		//! The defense map button of the base's control screen.
		private static void EnterDefenseEditor()
		{
			Engine.Click(DefenseEditorControls("DefenseMapButton"));
			Assert.True(Engine.RunUntil(() => DefenseEditorEditScreen.Get().IsOpenedOrOpening && !FadeScreen.IsFading, 5f));
			Engine.Step();
		}

		//! The base map button; unsaved changes are not saved.
		private static void LeaveDefenseEditor()
		{
			Engine.Click(DefenseEditorControls("BaseMapButton"));
			if (MessageBoxScreen.Get().IsOpenedOrOpening)
				Engine.Click(MessageBoxScreen.Get().gameObject.FindGameObject("no_button"));
			Assert.True(Engine.RunUntil(() => !DefenseEditorEditScreen.Get().IsOpenedOrOpening && !FadeScreen.IsFading, 5f));
		}

		private static string RocksLeft()
		{
			return SpawnButton("ObstacleRock").gameObject.FindGameObject("CountText").GetComponent<Text>().text;
		}

		private static DefenseEditorSpawnButtonBase SpawnButton(string emplacementID)
		{
			return DefenseEditorEditScreen.Get().GetComponentsInChildren<DefenseEditorSpawnButtonBase>().Single(b => b.name == emplacementID);
		}

		private static GameObject DefenseEditorControls(string buttonID)
		{
			return MilitaryBaseControllScreen.Get().gameObject.FindGameObject(buttonID);
		}

		private static string[] IntelligenceRows(string listID)
		{
			GameObject list = IntelligenceScreen.Get().gameObject.FindGameObject(listID);
			return list == null ? new string[0] : list.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
		}

		private static TurretBase[] Turrets()
		{
			return UnityEngine.Object.FindObjectsOfType<TurretBase>();
		}

		//! The cell of the one turret on the grid.
		private static (int, int) TurretCell()
		{
			GridCell cell = Grid.GetActiveGrid().GetClosestCell(Assert.Single(Turrets()).transform.position);
			return (cell.CellIndexX, cell.CellIndexY);
		}

		//! Drags the emplacement from its button onto the cell, as the pointer would (whileDragged runs before the release),
		//! and lets it start there.
		private static void Drag(DefenseEditorSpawnButtonBase button, int cellX, int cellY, Action whileDragged = null)
		{
			Vector3 cell = Grid.GetActiveGrid().GetCellWorldPos(cellX, cellY);
			PointerEventData data = new PointerEventData(EventSystem.current) { position = MilitaryBaseCameraController.Get().Camera.WorldToScreenPoint(cell) };
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.dragHandler);
			whileDragged?.Invoke();
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
			Engine.Step();
		}

		//! A user the server knows, past the base's first tutorial, with riflemen, the workshop built and a defense in its
		//! save (the game's save write, as that user's game sends it).
		private void SaveOnServer(string account, string defenses)
		{
			new GameObject("ThreadingHelper", typeof(ThreadingHelper));
			new GameObject("Cloud", typeof(Cloud));
			SignIn(account);
			JObject save = new JObject { ["Data"] = new JObject { ["Rifleman/BuildingLevel"] = 1, ["Workshop/BuildingLevel"] = 1, ["Emplacement/" + TurretID + "/Level"] = 2, ["DefenseGrid/PlayerDefenses"] = defenses,
				["tutorial_military_base_inits"] = 2 } };
			GCRetCode? written = null;
			new CloudGameMessage(CloudGameMessage.Type.SAVEGAME_WRITE, save, (type, code, data) => written = code).Send();
			Assert.True(WaitUntil(() => written != null));
			Assert.Equal(GCRetCode.OK, written);
			Engine.Reset();
		}

		//! The Play Games account signs in on the cloud (the server stand-in).
		private void SignIn(string account)
		{
			Cloud.Get()._Configuration._ServerURL = "127.0.0.1:" + _Server.Port;
			Cloud.Get().Initalise(result => { });
			GCRetCode? signedIn = null;
			CloudUserRequest.CreateOrAuthenticate(GCLogInType.GOOGLE_PLUS_USER, account, "", result => signedIn = result);
			Assert.True(WaitUntil(() => signedIn != null));
			Assert.Equal(GCRetCode.OK, signedIn);
		}

		#endregion
	}
}
