// Base scene, screens part: the GUI root with the screens that live in the scene, and the loaders that bring in the
// screens opened on demand (ScreenLoader reads Resources/ScreenReferences.json; each screen's prefab is a placeholder).
// The screens' parts that the scene does not hold are created blank by their component-ID lookups.
using System;
using System.Collections;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;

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

			foreach (Type screen in new[] { typeof(OperationWaitingScreen), typeof(CloudBusyPopupScreen), typeof(WaitingPopupScreen), typeof(MessageBoxScreen), typeof(FadeScreen) })
				SceneUtil.Create(screen.Name, root.transform, typeof(RectTransform), screen);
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
