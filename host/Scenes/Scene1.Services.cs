// Scene 1, services part: the store's IAPManager (with the SKUs the shop sells), the ad providers, the platform
// configuration (Resources/Services/TCPlatformConfiguration, with the Adjust object it sets up), analytics
// (AnalyticsController, fed by the AnalyticsEventSender of the core part; the gameplay event logger with its cloud and
// Adjust clients), achievements (Resources/Services/AchievementMap), the local notifications, the daily quests and the message box they use. Each keeps itself with
// DontDestroyOnLoad, or shares an object that does. Their SDK stand-ins answer as a machine without store, ad network,
// analytics or notification service would: purchases are not paid, no ad is ever ready, DeltaDNA stays unstarted while
// the save is offline, and notifications are only kept (and printed) by the UTNotifications stand-in. The service
// testers are switched on in a development build (--debug) only.
using com.adjust.sdk;
using Our;
using UnityEngine;

namespace Host
{
	public static partial class Scene1
	{
		//! Scheduled notifications take the ids below the first local one; the local ones go up to the first push id.
		const int _MinLocalNotificationID = 10;
		const int _MinPushNotificationID = 100;

		static partial void AddServices()
		{
			GameObject iap = SceneUtil.Create("IAPManager", null);
			iap.SetActive(false);
			IAPManager iapManager = iap.AddComponent<IAPManager>();
			iapManager.SkuData.Items.Add(new IAPManager.SKUItemData { _SkuGameCode = "hc_pack_small", _DefaultRealMoneyCost = 1.99f, _HardCurrencyReward = 100 });
			iapManager.SkuData.Items.Add(new IAPManager.SKUItemData { _SkuGameCode = "hc_pack_large", _DefaultRealMoneyCost = 9.99f, _HardCurrencyReward = 600 });
			iapManager.SkuData.Items.Add(new IAPManager.SKUItemData { _SkuGameCode = "daily_rations_for_30_days", _DefaultRealMoneyCost = 4.99f });
			iap.SetActive(true);

			// The logger takes the clients on its object when it wakes; PlatformConfigurationController (Adjust) shares it.
			GameObject logger = SceneUtil.Create("GameplayEventLogger", null);
			logger.SetActive(false);
			logger.AddComponent<GameplayEventLogger>();
			logger.AddComponent<QuanolixCloudGameplayEventLoggerClient>();
			AdjustGameplayEventLoggerClient adjustClient = logger.AddComponent<AdjustGameplayEventLoggerClient>();
			PlatformConfigurationController platform = logger.AddComponent<PlatformConfigurationController>();
			SceneUtil.Set(platform, "_PlatformConfiguration", Resources.Load<TCPlatformConfiguration>("Services/TCPlatformConfiguration"));
			SceneUtil.Set(platform, "_Adjust", logger.AddComponent<Adjust>());
			SceneUtil.Set(platform, "_AdjustEventLogger", adjustClient);
			logger.SetActive(true);

			SceneUtil.Create("SupersonicAdsServiceProvider", null, typeof(SupersonicAdsServiceProvider));
			SceneUtil.Create("UnityAdsServiceProvider", null, typeof(UnityAdsServiceProvider));

			SceneUtil.Create("AnalyticsController", null, typeof(AnalyticsController));

			AchievementMap map = Resources.Load<AchievementMap>("Services/AchievementMap");
			GameObject achievements = SceneUtil.Create("AchievementManager", null);
			achievements.SetActive(false);
			SceneUtil.Set(achievements.AddComponent<AchievementManager>(), "_Map", map);
			achievements.SetActive(true);
			GameObject applier = SceneUtil.Create("AchievementApplier", null);
			applier.SetActive(false);
			var achievementCollection = new UnlockAchievementCollection { Achievements = map };
			SceneUtil.Set(applier.AddComponent<AchievementApplier>(), "AchievementMAP", achievementCollection);
			applier.SetActive(true);

			GameObject notifications = SceneUtil.Create("NotificationsManager", null);
			notifications.SetActive(false);
			NotificationsManager notificationsManager = notifications.AddComponent<NotificationsManager>();
			SceneUtil.Set(notificationsManager, "_MinLocalNotificationID", _MinLocalNotificationID);
			SceneUtil.Set(notificationsManager, "_MinPushNotificationID", _MinPushNotificationID);
			notifications.SetActive(true);
			SceneUtil.Create("ScheduledNotificationsSender", null, typeof(ScheduledNotificationsSender));

			// The message box and the daily quests are kept for the run (the game has no code of its own for that): the quests
			// of the sign-in reply reach them, and they follow the player between the base and the missions.
			GameObject appScreens = SceneUtil.Create("AppScreens", null, typeof(RectTransform), typeof(Canvas));
			Object.DontDestroyOnLoad(appScreens);
			GameObject messageBox = SceneUtil.Create("MessageBoxScreen", appScreens.transform, typeof(RectTransform));
			messageBox.SetActive(false);
			foreach (string button in new[] { "ok_button", "yes_button", "no_button" })
				SceneUtil.Create(button, messageBox.transform, typeof(RectTransform), typeof(UnityEngine.UI.Button));
			messageBox.AddComponent<Our.UI.MessageBoxScreen>();
			messageBox.SetActive(true);
			Object.DontDestroyOnLoad(SceneUtil.Create("DailyQuests", null, typeof(DailyQuests)));
		}
	}
}
