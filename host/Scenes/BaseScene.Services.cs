// Base scene, services part: the ad player (its warning when no ad is ready), the HUD button that opens the daily quests
// (kept from scene 1 on) in their screen (loaded on demand: Resources/Screens/DailyQuestsScreen; the final reward box's
// opening clip, art: a blank clip here, sends its event at once, which pays the box), the shop (opened by the status
// bar's add_hard_currency_button) with the items it sells, the prefabs of its item, cost and category buttons and its
// decoration of each theme the server may set,
// and the currency indicator prefab of the purchase message box (Resources/Prefabs/CurrencyIndicator); in a development
// build (--debug), the service testers and the social features tester.
using System.Collections.Generic;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static partial void AddServices()
		{
			var noAdsWarning = new GamePurchaseManager.GeneralMessageConfiguration { _HeaderLocKey = "ADS_NOT_AVAILABLE_HEADER", _MessageLocKey = "ADS_NOT_AVAILABLE_MESSAGE" };
			SceneUtil.Set(SceneUtil.Create("AdsPlayer", null, typeof(AdsPlayer)).GetComponent<AdsPlayer>(), "_NoAdsAvailableWarningConfig", noAdsWarning);

			GameObject actionButtons = _UIRoot.Find("MilitaryBaseActionButtonsScreen").gameObject;
			GameObject openDailyQuests = Part("open_daily_quests_screen_button", actionButtons.transform, typeof(RectTransform), typeof(Button));
			Part("available_rewards_count_text", Part("enable_on_available_rewards", openDailyQuests.transform).transform, typeof(RectTransform), typeof(Text));
			actionButtons.AddComponent<OpenDailyQuestsScreenButton>();
			SceneUtil.Create("DailyQuestsRewardBoxClip", null, typeof(DailyQuestsRewardBoxClip));

			AddShopScreen();

			SceneUtil.Set(_UIRoot.Find("GamePurchaseMessageBoxScreen").GetComponent<CurrencyValuesGUI>(), "_CurrencyIndicatorPrefab",
				Resources.Load<IntegerValueIndicatorWithStatusAndIconUI>("Prefabs/CurrencyIndicator"));

			// The testers are debug objects: on in a development build only, here where the game stays while it is used. The
			// achievement tester tries the platform's service (Google Play Games), which its scene sets; it does nothing with none.
			// The social features test starts first, so that it hears that sign-in and loads the profile.
			GameObject socialTester = SceneUtil.Create("SocialFeaturesTest", null);
			socialTester.SetActive(Debug.isDebugBuild);
			socialTester.AddComponent<SocialFeaturesTest>();
			GameObject testers = SceneUtil.Create("ServiceTesters", null);
			testers.SetActive(Debug.isDebugBuild);
			foreach (System.Type tester in new[] { typeof(AchievementTester), typeof(AdsTester), typeof(AnalyticsTester) })
				SceneUtil.Create(tester.Name, testers.transform, tester);
			testers.GetComponentInChildren<AchievementTester>(true).serviceType = SocialServiceType.GPGS;
		}

		//! The final reward box's opening clip: once the claim button has set the box's animator to opened while its reward is
		//! unclaimed (the button still on), it ends at once and sends its event to the box, as the clip's animation event does.
		class DailyQuestsRewardBoxClip : MonoBehaviour
		{
			static readonly MethodInfo _ClipEvent = typeof(DailyQuestsRewardBoxGUI).GetMethod("Animator_BeginExplodeAnimation", BindingFlags.Instance | BindingFlags.NonPublic);

			void Update()
			{
				foreach (DailyQuestsRewardBoxGUI box in FindObjectsOfType<DailyQuestsRewardBoxGUI>())
					if (box.transform.Find("animator").GetComponent<Animator>().GetBool("opened") && box.transform.Find("claim_reward_button").GetComponent<Button>().enabled)
						_ClipEvent.Invoke(box, null);
			}
		}

		//! The shop: gems for money (the store's SKUs), coins and scrap for gems (a share of the storage), and the army
		//! surplus of the purchase data; one category.
		static void AddShopScreen()
		{
			GameObject shop = Screen("ShopScreen");
			Part("close_screen_button", shop.transform, typeof(RectTransform), typeof(Button));
			Part("category_buttons_parent", shop.transform);
			Part("item_buttons_parent", Part("scroll_rect_with_items", shop.transform, typeof(RectTransform), typeof(ScrollRect)).transform);
			ShopScreen shopScreen = shop.AddComponent<ShopScreen>();

			SceneUtil.Set(shopScreen, "_MoneyCostIndicatorPrefab", Template<ShopScreenMoneyCostIndicator>("money_cost_indicator"));
			SceneUtil.Set(shopScreen, "_HardCurrencyCostIndicatorPrefab", Template<ShopScreenHardCurrencyCostIndicator>("hard_currency_cost_indicator"));
			ShopScreenItemButtom resourceItem = Template<ShopScreenItemButtom>("shop_item_resource");
			resourceItem.gameObject.AddComponent<ShopScreenItemImmediateResourceDataGui>();
			ShopScreenItemButtom armySurplusItem = Template<ShopScreenItemButtom>("shop_item_army_surplus");
			armySurplusItem.gameObject.AddComponent<ShopScreenArmySurplusDataGui>();
			SceneUtil.Set(shopScreen, "_ItemPrefabs", new List<ShopScreenItemButtom> { resourceItem, armySurplusItem });
			SceneUtil.Set(shopScreen, "_CategoryButtonPrefab", Template<ShopScreenCategoryButton>("category_button"));
			SceneUtil.Set(shopScreen, "_ShopScreenCategoryButtonsData", new List<ShopScreenCategoryButton.Data> { new ShopScreenCategoryButton.Data { _Category = ShopItemCategory.Resources } });

			SceneUtil.Set(shopScreen, "_ItemDataHCForMoney", new List<ShopItemHCForMoney>
			{
				ShopItem(new ShopItemHCForMoney(), "Pouch of gems", 2, ("_SkuGameCode", "hc_pack_small"), ("_Cost", 1.99f), ("_Reward", 100)),
				ShopItem(new ShopItemHCForMoney(), "Chest of gems", 1, ("_SkuGameCode", "hc_pack_large"), ("_Cost", 9.99f), ("_Reward", 600)),
			});
			SceneUtil.Set(shopScreen, "_ItemDataRelativeSCForHC", new List<ShopItemRelativeSCForHC>
			{
				ShopItem(new ShopItemRelativeSCForHC(), "Bag of coins", 0, ("_RewardType", SoftCurrencyType.Coins), ("_RelativeReward", 0.1f)),
				ShopItem(new ShopItemRelativeSCForHC(), "Crate of coins", 0, ("_RewardType", SoftCurrencyType.Coins), ("_RelativeReward", 0.5f)),
				ShopItem(new ShopItemRelativeSCForHC(), "Crate of scrap", 0, ("_RewardType", SoftCurrencyType.Resources), ("_RelativeReward", 0.5f)),
			});

			// The shop's look of the server's theme (DynamicServerData): one decoration per theme, shown only in its theme.
			foreach (DynamicServerDataHandler.IAPShopThemes theme in System.Enum.GetValues(typeof(DynamicServerDataHandler.IAPShopThemes)))
				SceneUtil.Set(Part("theme_" + theme, shop.transform, typeof(RectTransform), typeof(IAPShopThemeGameObjectSwitch)).GetComponent<IAPShopThemeGameObjectSwitch>(),
					"_Theme", 1 << (int)theme);
			shop.AddComponent<IAPShopThemeGameObjectSwitchRoot>();
			Wake(shop, null);
		}

		static T ShopItem<T>(T item, string name, int sortPriority, params (string field, object value)[] fields) where T : ShopItemImmediateResourceBase
		{
			SceneUtil.Set(item, "_ItemName", name);
			SceneUtil.Set(item, "_Category", ShopItemCategory.Resources);
			SceneUtil.Set(item, "_SortPriority", sortPriority);
			foreach (var (field, value) in fields)
				SceneUtil.Set(item, field, value);
			return item;
		}
	}
}
