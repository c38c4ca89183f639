// Base scene, screens part: the GUI root with the screens that live in the scene, and the loaders that bring in the
// screens opened on demand (ScreenLoader reads Resources/ScreenReferences.json; each screen's prefab is a placeholder).
// The screens' parts that the scene does not hold are created blank by their component-ID lookups.
using System;
using System.Collections;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static partial void AddScreens()
		{
			GameObject root = SceneUtil.Create("UIRoot", null, typeof(RectTransform), typeof(Canvas), typeof(UIRoot));

			SceneUtil.Create("ResourceLoader", null, typeof(ResourceLoader));

			GameObject loaderObject = SceneUtil.Create("ScreenLoader", root.transform, typeof(RectTransform));
			loaderObject.SetActive(false);
			ScreenLoader screenLoader = loaderObject.AddComponent<ScreenLoader>();
			SceneUtil.Set(screenLoader, "_ScreenReferences", Resources.Load<ScreenReferences>("ScreenReferences"));
			AddScreenParent(loaderObject.GetComponent<ScreenParentManager>(), "", (RectTransform)root.transform);
			loaderObject.SetActive(true);

			foreach (Type screen in new[] { typeof(OperationWaitingScreen), typeof(CloudBusyPopupScreen), typeof(WaitingPopupScreen), typeof(FadeScreen) })
				SceneUtil.Create(screen.Name, root.transform, typeof(RectTransform), screen);

			_Templates = SceneUtil.Create("Templates", null).transform;
			_Templates.gameObject.SetActive(false);
			AddGainedCurrencyAnimScreen(root.transform);
		}

		//! The screen of the currency icons that fly to the status bar when currency is gained: one icon prefab per currency.
		static void AddGainedCurrencyAnimScreen(Transform root)
		{
			GameObject screenObject = SceneUtil.Create("GainedCurrencyAnimScreen", root, typeof(RectTransform));
			screenObject.SetActive(false);
			Part("indicators_parent", screenObject.transform);
			GainedCurrencyAnimScreen screen = screenObject.AddComponent<GainedCurrencyAnimScreen>();
			Type handlerType = typeof(GainedCurrencyAnimScreen).GetNestedType("CurrencyIndicatorsHandler", BindingFlags.NonPublic);
			FieldInfo hardHandler = typeof(GainedCurrencyAnimScreen).GetField("_HardCurrencyIndicatorsHandler", BindingFlags.Instance | BindingFlags.NonPublic);
			SceneUtil.Set(hardHandler.GetValue(screen), "_IndicatorPrefab", CurrencyAnimIcon("hard_currency_anim_icon"));
			Array softHandlers = Array.CreateInstance(handlerType, SoftCurrency.Count);
			for (int i = 0; i < SoftCurrency.Count; ++i)
			{
				object handler = Activator.CreateInstance(handlerType, true);
				SceneUtil.Set(handler, "_IndicatorPrefab", CurrencyAnimIcon(((SoftCurrencyType)i) + "_anim_icon"));
				softHandlers.SetValue(handler, i);
			}
			SceneUtil.Set(typeof(GainedCurrencyAnimScreen).GetField("_SoftCurrencyIndicatorsHandler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen), "_Array", softHandlers);
			screenObject.SetActive(true);
		}

		//! A flying currency icon's prefab with its animator and its scale and position transitions.
		static GainedCurrencyAnimIndicator CurrencyAnimIcon(string name)
		{
			GainedCurrencyAnimIndicator icon = Template<GainedCurrencyAnimIndicator>(name);
			Part("animator", icon.transform, typeof(Animator));
			Part("scale_transition", icon.transform, typeof(RectTransform), typeof(ScaleTransition));
			Part("position_transition", icon.transform, typeof(RectTransform), typeof(CombinedRectScreenTransition));
			icon.gameObject.AddComponent<CurrencyIconFlightClip>();
			return icon;
		}

		//! The icon's flight clip (art: a blank clip of no length): once its animator plays the flight ("animate_main"),
		//! the clip ends at once and sends its end event to the icon, as the clip's animation event does.
		class CurrencyIconFlightClip : MonoBehaviour
		{
			void Update()
			{
				if (transform.Find("animator").GetComponent<Animator>().GetBool("animate_main"))
					GetComponent<GainedCurrencyAnimIndicator>().Animator_FinishAnimation();
			}
		}

		//! Adds an entry (name, parent) to the manager's list of parents for loaded screens; "" is the default parent.
		static void AddScreenParent(ScreenParentManager manager, string name, RectTransform parent)
		{
			Type entryType = typeof(ScreenParentManager).GetNestedType("ScreenParent", BindingFlags.NonPublic);
			object entry = Activator.CreateInstance(entryType);
			entryType.GetField("_Name").SetValue(entry, name);
			entryType.GetField("_Parent").SetValue(entry, parent);
			((IList)typeof(ScreenParentManager).GetField("_ScreenParents", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)).Add(entry);
		}
	}
}
