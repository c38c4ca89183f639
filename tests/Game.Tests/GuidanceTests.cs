using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using DalviVex;
using Gamajun.Web;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities.Concurrency;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// What guides the player, as the scenes hold it (built here as the host's Scene1.Guidance / BaseScene.Guidance parts
	/// place it): the server's critical messages on the splash (cloud start, against the server stand-in), the rate-us
	/// prompt, the commander's level-up reward screen and the info popups of the status bar.
	/// </summary>
	public class GuidanceTests : IDisposable
	{
		private readonly string _SaveFolder = Path.Combine(Path.GetTempPath(), "guidance-tests-" + Guid.NewGuid().ToString("N"));
		private CloudServer _Server;
		private Transform _UIRoot;
		private Transform _Templates;

		public GuidanceTests()
		{
			Engine.Reset(_SaveFolder);
		}

		public void Dispose()
		{
			Engine.Reset();
			if (_Server != null)
				_Server.Stop();
			Directory.Delete(_SaveFolder, true);
		}

		#region Jobs

		[Fact]
		public void SplashHoldsEachCriticalServerMessageForItsTime_ThenGoesOnToTheBase()
		{
			_Server = new CloudServer();
			_Server.Start();
			// The messages are a game record of the server; a signed-in client stores it there.
			StartApp();
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
			GCRetCode? stored = null;
			QuanolixCloud.GetStorageModule().SetGameData("WebMessages",
				"[{\"_Message\":\"Servers down at noon\",\"_Critical\":true},{\"_Message\":\"New missions\",\"_Critical\":false}]", (code, message) => stored = code);
			Assert.True(WaitUntil(() => stored != null));
			Assert.Equal(GCRetCode.OK, stored);

			Engine.Reset(_SaveFolder);
			StartApp();

			Text messageText = null;
			Assert.True(WaitUntil(() => !string.IsNullOrEmpty((messageText = GameObject.Find("SplashSceneMessageScreen/message_text")?.GetComponent<Text>())?.text)));
			Assert.Equal("Servers down at noon", messageText.text);
			Assert.False(Assert.Single(WebMessages.Get().GetAllCriticalMessages()).IsNew);
			float shownAt = Time.time;
			Assert.True(WaitUntil(() => Application.loadedLevelName == "military_base"));
			Assert.InRange(Time.time - shownAt, 5f, 6f);
		}

		[Fact]
		public void RatePrompt_AskedAfterTheTriggerMission_LaterSnoozesIt()
		{
			StartBase();
			MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindMissionData("1.5");
			mission.SetPlayerStarResult(1);

			RateApplicationController.Get().OnMissionCompleted(mission);
			Assert.True(RateApplicationController.Get().ShouldDisplayRateMeScreen);

			RateUsPopupScreen.Get().OpenScreenAsync();
			Assert.True(Engine.RunUntil(() => RateUsPopupScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));
			Assert.False(RateApplicationController.Get().ShouldDisplayRateMeScreen);
			Engine.Click(RateUsPopupScreen.Get().GetLoaded().transform.Find("android_window/RateLaterAndroid").gameObject);

			Assert.False(RateUsPopupScreen.Get().IsLoadedAndOpenedOrOpening());
			// Not a phone: the test keys, where later is 2 (RateStatus.RateLater) and snoozes for 10 minutes.
			Assert.Equal(2, GameSaveController.Get().GetInt("RateMeStatusTest", 0));
			TimeSpan snooze = DateTime.Parse(GameSaveController.Get().GetString("RateMeLaterDateTimeTest", null)) - DateTime.UtcNow;
			Assert.InRange(snooze.TotalMinutes, 8.9, 10.1);
		}

		[Fact]
		public void LevelUpReward_PendingLevelOpensTheScreen_WhoseNextGrantsIt_ThenTheNextLevelFollows()
		{
			// 90 + 60 + 60 + 60 experience: commander level 3, rewarded up to level 1; level 2 gives 10 gems.
			StartBase(("Headquarters/BuildingLevel", 2), ("Rifleman/BuildingLevel", 2), ("Vault/BuildingLevel", 2), ("Workshop/BuildingLevel", 2));
			PlayerDataHandler player = GameData.Get().PlayerDataHandler;
			int hardCurrency = player.HardCurrency;

			Assert.True(Engine.RunUntil(() => LevelUpRewardScreen.Get().IsLoadedAndOpenedOrOpening(), 5f));
			LevelUpRewardScreen screen = LevelUpRewardScreen.Get().GetLoaded();
			Assert.Equal("2", Label(screen, "level_label"));
			Assert.Equal("10", Label(screen, "hc_reward_label"));

			Engine.Click(screen.transform.Find("animator/next_button").gameObject);
			Animator animator = screen.transform.Find("animator").GetComponent<Animator>();
			Assert.True(animator.GetBool("StartAnimation"));
			// The level-up clip's event, sent to the animator's object when the clip reaches it.
			animator.GetComponent<LevelUpRewardScreenAnimatorProxy>().Animator_BeginExplodeAnimation();

			Assert.Equal(hardCurrency + 10, player.HardCurrency);
			Assert.Equal(2, player.LastReceivedRewardsLevel);
			Assert.False(screen.IsOpenedOrOpening);
			// Once the gems have flown to the status bar, the reward of level 3 is shown.
			Assert.True(Engine.RunUntil(() => screen.IsOpenedOrOpening, 5f));
			Assert.Equal("3", Label(screen, "level_label"));
		}

		[Fact]
		public void InfoButtonOfTheCoins_OpensTheCurrencyPopupAtTheButton_WithTheStorageValues()
		{
			StartBase();
			Transform button = _UIRoot.Find("PlayerStatusBarScreen/coins_info");
			button.Find("info_popup_target_transform").localPosition = new Vector3(120f, 40f, 0f);

			Engine.Click(button.Find("info_popup_button").gameObject);

			InfoPopup popup = _UIRoot.Find("InfoPopupCurrency").GetComponent<InfoPopup>();
			Assert.True(popup.IsOpenedOrOpening);
			Assert.Equal(button.Find("info_popup_target_transform").position, popup.transform.Find("indicator_target").position);
			Transform data = popup.transform.Find("indicator_target/data_component");
			Assert.Equal("Coins", data.Find("header_label").GetComponent<Text>().text);
			SoftCurrency max = GameData.Get().PlayerDataHandler.MaxSoftCurrency;
			Assert.Equal(new IntegerValueUIFormatter().Format(max[SoftCurrencyType.Coins]), data.Find("storage_capacity_label").GetComponent<Text>().text);
		}

		#endregion

		#region Scenes

		//! Scene 1 on the cloud save, with the splash's message screen, and an empty base scene to go on to.
		private void StartApp()
		{
			Engine.RegisterScene(1, "app_root", () =>
			{
				new GameObject("App", typeof(App), typeof(MissionController));
				new GameObject("GameController", typeof(GameController));
				new GameObject("ActionScheduler", typeof(ActionScheduler));
				new GameObject("ThreadingHelper", typeof(ThreadingHelper));
				new GameObject("TCSoundManager", typeof(TCSoundManager));
				new GameObject("SplashScreen", typeof(SplashScreen));
				SetField(new GameObject("GameSaveController").AddComponent<GameSaveController>(), "_UseOfflineSave", false);
				new GameObject("SocialController").AddComponent<SocialController>()._DebugUserID = "guidance-tester";
				new GameObject("DialogManager", typeof(DialogManager));
				new GameObject("Cloud").AddComponent<Cloud>()._Configuration._ServerURL = "127.0.0.1:" + _Server.Port;
				new GameObject("CloudGameController", typeof(CloudGameController));
				new GameObject("WebMessages", typeof(WebMessages), typeof(StandardWebMessagesController));
				new GameObject("GameInitalizationHandler").AddComponent<GameInitalizationHandler>()._UseDebugSocialController = true;
				new GameObject("WaitingPopupScreen", typeof(RectTransform), typeof(WaitingPopupScreen));
				new GameObject("CloudRewardsController", typeof(CloudRewardsController));
				new GameObject("CloudBusyPopupScreen", typeof(RectTransform), typeof(CloudBusyPopupScreen));

				GameObject messageScreen = Part("SplashSceneMessageScreen", null);
				messageScreen.SetActive(false);
				Part("header_text", messageScreen.transform, typeof(Text));
				Part("message_text", messageScreen.transform, typeof(Text));
				Wake(messageScreen, typeof(SplashSceneMessageScreen));
			});
			Engine.RegisterScene(2, "military_base", () => { });
			SceneManager.LoadScene(1);
		}

		//! Scene 1's objects the base rests on (offline save) with the rate-us controller, then the base scene's loaders,
		//! status bar and currency animation, with the level-up reward controller and the coins' info popup.
		private void StartBase(params (string saveKey, int level)[] buildings)
		{
			foreach (var (saveKey, level) in buildings)
				PlayerPrefs.SetString(saveKey, level.ToString());
			foreach (Type type in new[] { typeof(App), typeof(ActionScheduler), typeof(TCSoundManager), typeof(Cloud), typeof(GameSaveController),
				typeof(PlayerDataController), typeof(GameController), typeof(AnalyticsController), typeof(AnalyticsEventSender), typeof(SocialController), typeof(RateApplicationController) })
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
			foreach (Type screen in new[] { typeof(OperationWaitingScreen), typeof(FadeScreen) })
				Wake(Screen(screen.Name), screen);
			new GameObject("MilitaryBaseController", typeof(MilitaryBaseController));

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

			new GameObject("LevelUpRewardController", typeof(LevelUpRewardController));
			new GameObject("InfoPopupManager", typeof(InfoPopupManager));
			GameObject popup = Screen("InfoPopupCurrency");
			Part("animator", popup.transform, typeof(Animator));
			Part("close_button", popup.transform, typeof(Button));
			GameObject data = Part("data_component", Part("indicator_target", popup.transform).transform);
			Part("highlight_image", data.transform, typeof(Image));
			foreach (string label in new[] { "header_label", "description_label", "storage_capacity_label", "protected_by_vault_label" })
				Part(label, data.transform, typeof(Text));
			data.AddComponent<InfoPopupGuiDataCurrency>();
			Wake(popup, typeof(InfoPopup));
			GameObject coinsInfo = Part("coins_info", statusBar.transform);
			coinsInfo.SetActive(false);
			Part("info_popup_button", coinsInfo.transform, typeof(Button));
			Part("info_popup_target_transform", coinsInfo.transform);
			SetField(coinsInfo.AddComponent<InfoPopupButtonCurrency>(), "_InfoPopupData", new InfoPopupGuiDataCurrency.CurrencyData
				{ _CurrencyType = SoftCurrencyType.Coins, _Header = new LocalisedString("COINS_INFO_HEADER"), _Description = new LocalisedString("COINS_INFO_DESC") });
			coinsInfo.SetActive(true);

			Engine.Step();
			PlayerStatusBarScreen.Get().OpenScreen();
			Engine.Step();
		}

		private Component CurrencyIndicator(Transform statusBar, Type indicator, string id)
		{
			GameObject indicatorObject = Part(id, statusBar, indicator);
			GameObject valueObject = Part("currency_value_indicator", indicatorObject.transform);
			valueObject.SetActive(false);
			StatusBarIntegerValueIndicatorUI value = valueObject.AddComponent<StatusBarIntegerValueIndicatorUI>();
			SetField(GetField(value, "_GuiObjects"), "_ValueLabel", Part("value_label", valueObject.transform, typeof(Text)).GetComponent<Text>());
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

		private static GameObject Part(string name, Transform parent, params Type[] components)
		{
			GameObject part = new GameObject(name, typeof(RectTransform));
			if (parent != null)
				part.transform.SetParent(parent, false);
			foreach (Type component in components)
				part.AddComponent(component);
			return part;
		}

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
			return typeof(T) == typeof(RectTransform) ? Part(typeof(T).Name, _Templates).GetComponent<T>() : Part(typeof(T).Name, _Templates, typeof(T)).GetComponent<T>();
		}

		#endregion

		#region Helpers

		private static string Label(Component screen, string id)
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<Text>(screen, id).text;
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
