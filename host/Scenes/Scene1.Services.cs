// Scene 1, services part: the store's IAPManager (with the SKUs the shop sells), the ad provider (Unity Ads) and the
// local notifications. Each keeps itself with DontDestroyOnLoad. Their SDK stand-ins answer as a machine without
// store, ad network or notification service would: purchases are not paid, no ad is ever ready, and notifications
// are only kept (and printed) by the UTNotifications stand-in.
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

			SceneUtil.Create("UnityAdsServiceProvider", null, typeof(UnityAdsServiceProvider));

			GameObject notifications = SceneUtil.Create("NotificationsManager", null);
			notifications.SetActive(false);
			NotificationsManager notificationsManager = notifications.AddComponent<NotificationsManager>();
			SceneUtil.Set(notificationsManager, "_MinLocalNotificationID", _MinLocalNotificationID);
			SceneUtil.Set(notificationsManager, "_MinPushNotificationID", _MinPushNotificationID);
			notifications.SetActive(true);
		}
	}
}
