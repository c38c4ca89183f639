using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using System.Threading;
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
using Grid = Our.Grid;

namespace Game.Tests
{
	/// <summary>
	/// The defense editor of the base, matchmaking through the server stand-in and the attack on the opponent found, as
	/// the base scene and the combat_multiplayer scene join them.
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
			Engine.Reset();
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
		public void StartBattle_PreviewsTheOtherUsersDefense_TheAttacksResultReachesBoth()
		{
			SaveDefenseOnServer("defender", "[{\"_PlacementDataHandlerID\":\"TurretMachinegun\",\"_CellIndexX\":5,\"_CellIndexY\":3}]");
			StartBase(true);
			SignIn("attacker");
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

			// The attacker wins, having destroyed the one lootable emplacement of one.
			combat.OnLootableEmplacementObjectAdded();
			combat.OnLootableEmplacementObjectDestroyed();
			combat.GetComponent<ActionCentral>().DoAction(MissionEndAction.Create(new EndGameResult { EndState = EndGameResult.EndGameState.PlayerWon }));
			int coins = GameData.Get().PlayerDataHandler.Coins;
			Assert.True(WaitUntil(() => ResultScreen.Get().IsOpenedOrOpening));
			Assert.Equal(3, combat.ServerBattleResult.stars);
			Assert.True(combat.ServerBattleResult.coins > 0);
			Assert.Equal(coins + combat.ServerBattleResult.coins, GameData.Get().PlayerDataHandler.Coins);

			// The defender's game, when it next starts, shows the battle as a war report.
			int looted = combat.ServerBattleResult.coins;
			Engine.Reset();
			Engine.RegisterScene(1, "app_root", () => BuildAppRoot("defender"));
			Engine.RegisterScene(2, "military_base", () => { });
			SceneManager.LoadScene(1);
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
			WebMessageMPResult report = Assert.IsType<WebMessageMPResult>(Assert.Single(StandardWebMessagesController.Get().AllMessages));
			Assert.False(report._SuccessfullDefense);
			Assert.Equal(looted, report._LostResources._Coins);
		}

		[Fact]
		public void Evaluate_SpendsOneHardCurrencyOnACombatAgainstTheOwnDefense()
		{
			PlayerPrefs.SetString("PlayerData/HardCurrency", "5");
			PlayerPrefs.SetString("DefenseGrid/PlayerDefenses", "[{\"_PlacementDataHandlerID\":\"TurretMachinegun\",\"_CellIndexX\":4,\"_CellIndexY\":5}]");
			StartBase(false);
			EnterDefenseEditor();

			Engine.Click(DefenseEditorControls("EvaluateButton"));
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == MultiplayerScene, 5f));
			Engine.Step();

			Assert.Equal(4, GameData.Get().PlayerDataHandler.HardCurrency);
			Assert.True(MultiplayerCombatSceneController.Get().IsEvaluationOnly);
			GridCell cell = Grid.GetActiveGrid().GetClosestCell(Assert.Single(Turrets()).transform.position);
			Assert.Equal((4, 5), (cell.CellIndexX, cell.CellIndexY));
		}

		[Fact]
		public void StartBattle_WithNoOtherDefenseOnTheServer_SaysSoAndStaysInTheEditor()
		{
			StartBase(true);
			SignIn("attacker");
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
		//! Scene 1's objects the base rests on, then the base scene with the defense editor, as the host builds them; the
		//! player has built the workshop and, in it, the machine-gun turret up to level 2. Online, the game reports to the
		//! cloud (the host's --cloud).
		private void StartBase(bool online)
		{
			PlayerPrefs.SetString("Workshop/BuildingLevel", "1");
			PlayerPrefs.SetString("Emplacement/" + TurretID + "/Level", "2");
			new GameObject("App", typeof(App), typeof(MissionController), typeof(AnalyticsEventSender));
			foreach (Type type in new[] { typeof(GameController), typeof(ThreadingHelper), typeof(ActionScheduler), typeof(ResourceLoader),
				typeof(Cloud), typeof(GameSaveController), typeof(AnalyticsController) })
				new GameObject(type.Name, type);
			SetField(GameSaveController.Get(), "_UseOfflineSave", !online);
			SetField(GameData.Get().TurretMachinegunDataHandler, "_SpawnPrefab", Resources.Load<GameObject>("Prefabs/" + TurretID));
			Engine.RegisterScene(4, MultiplayerScene, BuildMultiplayerScene);

			GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(MilitaryBaseCameraController));
			camera.transform.position = new Vector3(10f, 20f, 4f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			new GameObject("CurrencyIconsUIConfiguration", typeof(CurrencyIconsUIConfiguration));
			GameObject root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot));
			foreach (Type screen in new[] { typeof(FadeScreen), typeof(MessageBoxScreen), typeof(CloudBusyPopupScreen), typeof(PlayerStatusBarScreen),
				typeof(MilitaryBaseActionButtonsScreen), typeof(SettingsScreen), typeof(MilitaryBaseControllScreen), typeof(DefenseEditorStatusBarScreen),
				typeof(DefenseEditorEditScreen), typeof(DefenseEditorPreviewOpponentScreen), typeof(DefenseEditorEmplacementInfoScreen) })
				new GameObject(screen.Name, typeof(RectTransform), screen).transform.SetParent(root.transform, false);
			new GameObject("MilitaryBaseController", typeof(MilitaryBaseController));

			new GameObject("DefenseGrid", typeof(Grid));
			GameObject editor = new GameObject("DefenseEditorController", typeof(ActionCentral), typeof(DefenseEditorController));
			SetField(editor.GetComponent<DefenseEditorController>(), "_CommandPointsPerSecond", 0f);
			new GameObject("ObstacleManager", typeof(ObstacleManager));
			GameObject button = new GameObject("EmplacementButton", typeof(RectTransform), typeof(Image));
			button.SetActive(false);
			SetField(DefenseEditorEditScreen.Get(), "_EmplacementButtonPrefab", button.AddComponent<DefenseEditorSpawnButtonBase>());
			// The base's control screen is part of the HUD the scene holds open.
			Engine.Step();
			MilitaryBaseControllScreen.Get().OpenScreen();
			Engine.Step();
		}

		//! Scene 1 of a game whose save is on the cloud, the account signing in as its debug user.
		private void BuildAppRoot(string account)
		{
			foreach (Type type in new[] { typeof(App), typeof(GameController), typeof(ActionScheduler), typeof(ThreadingHelper), typeof(TCSoundManager),
				typeof(SplashScreen), typeof(DialogManager) })
				new GameObject(type.Name, type);
			SetField(new GameObject("GameSaveController").AddComponent<GameSaveController>(), "_UseOfflineSave", false);
			new GameObject("SocialController").AddComponent<SocialController>()._DebugUserID = account;
			new GameObject("Cloud").AddComponent<Cloud>()._Configuration._ServerURL = "127.0.0.1:" + _Server.Port;
			foreach (Type type in new[] { typeof(CloudGameController), typeof(CloudRewardsController) })
				new GameObject(type.Name, type);
			new GameObject("WebMessages", typeof(WebMessages), typeof(StandardWebMessagesController));
			new GameObject("GameInitalizationHandler").AddComponent<GameInitalizationHandler>()._UseDebugSocialController = true;
			new GameObject("WaitingPopupScreen", typeof(RectTransform), typeof(WaitingPopupScreen));
			new GameObject("CloudBusyPopupScreen", typeof(RectTransform), typeof(CloudBusyPopupScreen));
		}

		//! The attack's scene (as the host's, less the units and the objective manager: the test ends the mission as the
		//! objective manager would): the opponent's defense on the grid, the gate to destroy, the gameplay and result screens.
		private static void BuildMultiplayerScene()
		{
			new GameObject("Grid", typeof(Grid));
			new GameObject("MultiplayerCombatSceneController", typeof(MultiplayerCombatSceneController));
			new GameObject("Gate", typeof(DestroyGateObjective));
			GameObject root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot));
			foreach (Type screen in new[] { typeof(FadeScreen), typeof(MessageBoxScreen), typeof(GameplayScreen) })
				new GameObject(screen.Name, typeof(RectTransform), screen).transform.SetParent(root.transform, false);
			GameObject result = new GameObject("ResultScreen", typeof(RectTransform), typeof(Animator));
			result.transform.SetParent(root.transform, false);
			SetField(GetField(result.AddComponent<ResultScreen>(), "_AnimatorConfig"), "_Animator", result.GetComponent<Animator>());
		}

		//! The defense map button of the base's control screen.
		private static void EnterDefenseEditor()
		{
			Engine.Click(DefenseEditorControls("DefenseMapButton"));
			Assert.True(Engine.RunUntil(() => DefenseEditorEditScreen.Get().IsOpenedOrOpening && !FadeScreen.IsFading, 5f));
			Engine.Step();
		}

		private static DefenseEditorSpawnButtonBase SpawnButton(string emplacementID)
		{
			return DefenseEditorEditScreen.Get().GetComponentsInChildren<DefenseEditorSpawnButtonBase>().Single(b => b.name == emplacementID);
		}

		private static GameObject DefenseEditorControls(string buttonID)
		{
			return MilitaryBaseControllScreen.Get().gameObject.FindGameObject(buttonID);
		}

		private static TurretBase[] Turrets()
		{
			return UnityEngine.Object.FindObjectsOfType<TurretBase>();
		}

		//! Drags the emplacement from its button onto the cell, as the pointer would, and lets it start there.
		private static void Drag(DefenseEditorSpawnButtonBase button, int cellX, int cellY)
		{
			Vector3 cell = Grid.GetActiveGrid().GetCellWorldPos(cellX, cellY);
			PointerEventData data = new PointerEventData(EventSystem.current) { position = MilitaryBaseCameraController.Get().Camera.WorldToScreenPoint(cell) };
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
			Engine.Step();
		}

		//! A user the server knows, with the workshop built and a defense in its save (the game's save write, as that
		//! user's game sends it).
		private void SaveDefenseOnServer(string account, string defenses)
		{
			new GameObject("ThreadingHelper", typeof(ThreadingHelper));
			new GameObject("Cloud", typeof(Cloud));
			SignIn(account);
			JObject save = new JObject { ["Data"] = new JObject { ["Workshop/BuildingLevel"] = 1, ["Emplacement/" + TurretID + "/Level"] = 2, ["DefenseGrid/PlayerDefenses"] = defenses } };
			GCRetCode? written = null;
			new CloudGameMessage(CloudGameMessage.Type.SAVEGAME_WRITE, save, (type, code, data) => written = code).Send();
			Assert.True(WaitUntil(() => written != null));
			Assert.Equal(GCRetCode.OK, written);
			Engine.Reset();
		}

		//! The account signs in on the cloud (the server stand-in).
		private void SignIn(string account)
		{
			Cloud.Get()._Configuration._ServerURL = "127.0.0.1:" + _Server.Port;
			Cloud.Get().Initalise(result => { });
			GCRetCode? signedIn = null;
			CloudUserRequest.CreateOrAuthenticate(GCLogInType.OTHER_ACCOUNT_USER, account, "", result => signedIn = result);
			Assert.True(WaitUntil(() => signedIn != null));
			Assert.Equal(GCRetCode.OK, signedIn);
		}

		private static object GetField(object target, string field)
		{
			return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private static void SetField(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		//! Runs frames until the condition holds; the server answers in real time, so this waits real time too.
		private static bool WaitUntil(Func<bool> condition, double seconds = 10)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
					return false;
				Engine.Step();
				Thread.Sleep(1);
			}
			return true;
		}
		#endregion
	}
}
