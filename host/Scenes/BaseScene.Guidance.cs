// Base scene, guidance part: the commander's level-up rewards and the info popups.
// LevelUpRewardController opens the reward screen (loaded on demand: Resources/Screens/LevelUpRewardScreen) once a level's
// reward is pending and nothing else is in the way; the screen's level-up clip (art: a blank clip here) plays on the Next
// button's trigger and sends its event, which hands out the reward.
// InfoPopupManager routes the data of a tapped info button to the InfoPopup that takes it: one popup for the currencies
// (the coin and scrap info buttons beside their status bar indicators), one for a soldier type's status (the info
// button of each soldier building's screen), one for a soldier property (the property buttons of those screens, whose
// texts SoldierInfoPopupConfiguration holds) and one for a soldier type's specialization (their specialization button).
using System;
using System.Linq;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static partial void AddGuidance()
		{
			SceneUtil.Create("LevelUpRewardController", null, typeof(LevelUpRewardController));
			SceneUtil.Create("LevelUpRewardClip", null, typeof(LevelUpRewardClip));

			Transform uiRoot = GameObject.Find("UIRoot").transform;
			SceneUtil.Create("InfoPopupManager", null, typeof(InfoPopupManager));
			AddInfoPopup("InfoPopupCurrency", uiRoot, typeof(InfoPopupGuiDataCurrency), "storage_capacity_label", "protected_by_vault_label");
			AddInfoPopup("InfoPopupSoldierStatus", uiRoot, typeof(InfoPopupGuiDataEliteStatus), "status_name_label");
			AddInfoPopup("InfoPopupSoldierProperty", uiRoot, typeof(InfoPopupGuiDataSoldierProperty));
			AddInfoPopup("InfoPopupSoldierSpecialization", uiRoot, typeof(InfoPopupGuiDataSoldierSpecialization), "specialization_type_label");

			// What the soldier screens' property buttons show (the popup of a soldier property).
			SoldierInfoPopupConfiguration properties = SceneUtil.Create("SoldierInfoPopupConfiguration", null, typeof(SoldierInfoPopupConfiguration)).GetComponent<SoldierInfoPopupConfiguration>();
			foreach (var (property, key) in new[] { (properties._Health, "HEALTH"), (properties._Damage, "DAMAGE"), (properties._Armor, "ARMOR"),
				(properties._MovementSpeed, "MOVEMENT_SPEED"), (properties._Range, "RANGE"), (properties._CommandPoints, "COMMAND_POINTS") })
			{
				property._Header = new LocalisedString("PROPERTY_" + key);
				property._Description = new LocalisedString("PROPERTY_" + key + "_INFO_DESC");
			}

			Transform statusBar = uiRoot.Find("PlayerStatusBarScreen");
			CurrencyInfoButton("coins_info", statusBar, SoftCurrencyType.Coins, "COINS_INFO_HEADER", "COINS_INFO_DESC");
			CurrencyInfoButton("resources_info", statusBar, SoftCurrencyType.Resources, "RESOURCES_INFO_HEADER", "RESOURCES_INFO_DESC");
			foreach (SoldierBuildingScreenBase screen in uiRoot.GetComponentsInChildren<SoldierBuildingScreenBase>(true))
				SoldierStatusInfoButton(screen.transform);
		}

		//! The reward screen's level-up clip: once the Next button's trigger starts it, it ends at once and sends its event
		//! to the screen's animator proxy, as the clip's animation event does.
		class LevelUpRewardClip : MonoBehaviour
		{
			void Update()
			{
				foreach (LevelUpRewardScreenAnimatorProxy proxy in FindObjectsOfType<LevelUpRewardScreenAnimatorProxy>())
				{
					Animator animator = proxy.GetComponent<Animator>();
					if (animator.GetBool("StartAnimation"))
					{
						animator.ResetTrigger("StartAnimation");
						proxy.Animator_BeginExplodeAnimation();
					}
				}
			}
		}

		//! An info popup under the GUI root: its animator, close button and anchor, which holds the data panel with its labels.
		static void AddInfoPopup(string name, Transform uiRoot, Type panel, params string[] panelLabels)
		{
			GameObject popup = SceneUtil.Create(name, uiRoot, typeof(RectTransform));
			popup.SetActive(false);
			SceneUtil.Create("animator", popup.transform, typeof(RectTransform), typeof(Animator));
			SceneUtil.Create("close_button", popup.transform, typeof(RectTransform), typeof(Button));
			GameObject data = SceneUtil.Create("data_component", SceneUtil.Create("indicator_target", popup.transform, typeof(RectTransform)).transform, typeof(RectTransform));
			SceneUtil.Create("highlight_image", data.transform, typeof(RectTransform), typeof(Image));
			foreach (string label in new[] { "header_label", "description_label" }.Concat(panelLabels))
				SceneUtil.Create(label, data.transform, typeof(RectTransform), typeof(Text));
			data.AddComponent(panel);
			popup.AddComponent<InfoPopup>();
			popup.SetActive(true);
		}

		static void CurrencyInfoButton(string name, Transform statusBar, SoftCurrencyType currency, string header, string description)
		{
			GameObject buttonObject = InfoButton(name, statusBar);
			SceneUtil.Set(buttonObject.AddComponent<InfoPopupButtonCurrency>(), "_InfoPopupData", new InfoPopupGuiDataCurrency.CurrencyData
				{ _CurrencyType = currency, _Header = new LocalisedString(header), _Description = new LocalisedString(description) });
			buttonObject.SetActive(true);
		}

		//! The soldier type's status info: standard or elite, read from the screen's soldier data at each tap.
		static void SoldierStatusInfoButton(Transform screen)
		{
			GameObject buttonObject = InfoButton("soldier_status_info", screen);
			SceneUtil.Create("standard_info_popup_target_transform", buttonObject.transform, typeof(RectTransform));
			SceneUtil.Create("elite_info_popup_target_transform", buttonObject.transform, typeof(RectTransform));
			InfoPopupButtonEliteStatus button = buttonObject.AddComponent<InfoPopupButtonEliteStatus>();
			SceneUtil.Set(button, "_StandardStatusData", StatusData("SOLDIER_STATUS_STANDARD", "SOLDIER_STATUS_STANDARD_INFO_DESC"));
			SceneUtil.Set(button, "_EliteStatusData", StatusData("SOLDIER_STATUS_ELITE", "SOLDIER_STATUS_ELITE_INFO_DESC"));
			buttonObject.SetActive(true);
		}

		static InfoPopupGuiDataEliteStatus.EliteStatusData StatusData(string statusName, string description)
		{
			return new InfoPopupGuiDataEliteStatus.EliteStatusData { _StatusName = new LocalisedString(statusName),
				_Header = new LocalisedString("SOLDIER_STATUS_INFO_HEADER"), _Description = new LocalisedString(description) };
		}

		//! An inactive info button object: the button and the anchor of its popup.
		static GameObject InfoButton(string name, Transform parent)
		{
			GameObject buttonObject = SceneUtil.Create(name, parent, typeof(RectTransform));
			buttonObject.SetActive(false);
			SceneUtil.Create("info_popup_button", buttonObject.transform, typeof(RectTransform), typeof(Button));
			SceneUtil.Create("info_popup_target_transform", buttonObject.transform, typeof(RectTransform));
			return buttonObject;
		}
	}
}
