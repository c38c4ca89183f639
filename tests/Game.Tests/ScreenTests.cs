/*
 * Builds a minimal UI scene by hand (action scheduler, resource loader, a UIRoot canvas with its
 * operation waiting screen, and a screen loader) and drives screens through their runtime
 * references and the engine's frame stepping. The constructor fills the loader's private settings
 * by reflection while its object is inactive, then activates it and steps one frame. Each test
 * acts, then checks the state after a step or a bounded RunUntil. The message box tests add the
 * box under UIRoot and step once before using its static calls.
 */
using System;
using System.Collections;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
	/// <summary>
	/// The screen framework in the engine stand-in: screens loaded on demand through ScreenLoader from their placeholder
	/// prefabs (Resources/ScreenReferences.json), and the message box that lives in the scene.
	/// </summary>
	public class ScreenTests
	{
		private readonly GameObject _UIRoot;
		private readonly ScreenLoader _ScreenLoader;

		public ScreenTests()
		{
			Engine.Reset();
			new GameObject("ActionScheduler", typeof(ActionScheduler));
			new GameObject("ResourceLoader", typeof(ResourceLoader));
			_UIRoot = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(UIRoot));
			new GameObject("OperationWaitingScreen", typeof(RectTransform), typeof(OperationWaitingScreen)).transform.SetParent(_UIRoot.transform, false);

			// As the scene file holds it: the references asset, and the GUI root as the default parent of loaded screens.
			GameObject loaderObject = new GameObject("ScreenLoader", typeof(RectTransform));
			// In Unity, components added to an inactive object are not awakened until it is
			// activated, so the loader starts only after every field below is set.
			loaderObject.SetActive(false);
			_ScreenLoader = loaderObject.AddComponent<ScreenLoader>();
			SetField(_ScreenLoader, "_ScreenReferences", Resources.Load<ScreenReferences>("ScreenReferences"));
			// The parent entry type is not public, so it is created and filled through reflection;
			// with no other entry, UIRoot is where loaded screens go.
			Type parentType = typeof(ScreenParentManager).GetNestedType("ScreenParent", BindingFlags.NonPublic);
			object parent = Activator.CreateInstance(parentType);
			parentType.GetField("_Name").SetValue(parent, "");
			parentType.GetField("_Parent").SetValue(parent, _UIRoot.transform);
			((IList)GetField(loaderObject.GetComponent<ScreenParentManager>(), "_ScreenParents")).Add(parent);
			// Keeps no hidden screen loaded, so the policy's first update after a screen event unloads a closed screen.
			SetField(GetField(_ScreenLoader, "_LoadedScreensPolicy"), "_MaxOpenedScreens", 0);
			loaderObject.SetActive(true);
			// One frame so the loader and the other components start before any test uses them.
			Engine.Step();
		}

		[Fact]
		public void OpenedOnDemand_LoadsFromPlaceholderOpensClosesAndIsUnloaded()
		{
			RuntimeScreenReference<RateUsPopupScreen> reference = RateUsPopupScreen.Get();

			reference.OpenScreenAsync();
			// Loading is asynchronous: right after the request the loader reports a load in
			// progress.
			Assert.True(_ScreenLoader.IsLoadingScreen);
			Assert.True(Engine.RunUntil(() => reference.IsLoadedAndOpenedOrOpening(), 5f));

			RateUsPopupScreen screen = reference.GetLoaded();
			Assert.False(_ScreenLoader.IsLoadingScreen);
			Assert.Equal(_UIRoot.transform, screen.transform.parent);
			Assert.True(screen.gameObject.activeInHierarchy);
			// Its parts were not in the placeholder prefab: they were created blank, so its buttons work.
			bool rateNowClicked = false;
			screen.OnRateNowButtonClicked = () => rateNowClicked = true;
			// The click runs the callback and also hides the screen, as the next two checks show.
			Engine.Click(screen.gameObject.FindGameObject("RateNowAndroid"));
			Assert.True(rateNowClicked);

			Assert.False(screen.IsVisible);
			Assert.False(screen.gameObject.activeSelf);

			Engine.Run(1f);
			// With the cap of zero opened screens, the closed screen is destroyed within a second;
			// Unity's overloaded == makes a destroyed object equal null, which Assert.Null would
			// not see.
			Assert.True(screen == null);
			Assert.Null(reference.GetLoaded());
		}

		[Fact]
		public void ScreenLoadedTwice_GivesOneInstance()
		{
			RuntimeScreenReference<RateUsPopupScreen> reference = RateUsPopupScreen.Get();
			RateUsPopupScreen first = null, second = null, third = null;

			// A second request while the first is loading waits for the same load.
			reference.LoadAsync(screen => first = screen, false);
			reference.LoadAsync(screen => second = screen, false);
			Assert.True(Engine.RunUntil(() => first != null && second != null, 5f));
			// A request made after the load has finished gets the instance already loaded.
			reference.LoadAsync(screen => third = screen, false);

			Assert.Same(first, second);
			Assert.Same(first, third);
			// Passing true counts inactive objects too, so a hidden duplicate would also fail
			// this.
			Assert.Single(_UIRoot.GetComponentsInChildren<RateUsPopupScreen>(true));
			// Loading alone, as these calls do, leaves the screen not visible.
			Assert.False(first.IsVisible);
		}

		[Fact]
		public void MessageBoxAsk_CallsBackTheAnswer()
		{
			new GameObject("MessageBoxScreen", typeof(RectTransform), typeof(MessageBoxScreen)).transform.SetParent(_UIRoot.transform, false);
			// One frame after creation the box is reachable through Get and starts inactive.
			Engine.Step();
			GameObject box = MessageBoxScreen.Get().gameObject;
			Assert.False(box.activeSelf);

			string answer = null;
			MessageBoxScreen.Ask("Save the defenses?", MessageBoxScreen.MessageIconType.Warning, () => answer = "yes", () => answer = "no");
			Assert.True(MessageBoxScreen.Get().IsVisible);
			Assert.Equal("Save the defenses?", box.FindGameObject("message_text").GetComponent<Text>().text);
			// A question shows yes and no buttons, so the OK button is hidden.
			Assert.False(box.FindGameObject("ok_button").activeSelf);

			Engine.Click(box.FindGameObject("no_button"));

			Assert.Equal("no", answer);
			Assert.False(MessageBoxScreen.Get().IsVisible);
		}

		[Fact]
		public void MessageBox_ShowsMessagesAskedMeanwhileInTurn()
		{
			new GameObject("MessageBoxScreen", typeof(RectTransform), typeof(MessageBoxScreen)).transform.SetParent(_UIRoot.transform, false);
			Engine.Step();
			GameObject box = MessageBoxScreen.Get().gameObject;

			bool yes = false, closed = false;
			MessageBoxScreen.Ask("Buy?", MessageBoxScreen.MessageIconType.Info, () => yes = true);
			// Asked while the question is showing, this message waits its turn: the text stays the
			// question's.
			MessageBoxScreen.ShowMessage("Not enough space", MessageBoxScreen.MessageIconType.Warning, () => closed = true);
			Assert.Equal("Buy?", box.FindGameObject("message_text").GetComponent<Text>().text);

			// Answering runs the yes callback and brings up the waiting message at once, with its
			// warning icon; its OK button then closes the box.
			Engine.Click(box.FindGameObject("yes_button"));
			Assert.True(yes);
			Assert.True(MessageBoxScreen.Get().IsVisible);
			Assert.Equal("Not enough space", box.FindGameObject("message_text").GetComponent<Text>().text);
			Assert.True(box.FindGameObject("warning_icon").activeSelf);
			Assert.False(box.FindGameObject("info_icon").activeSelf);

			Engine.Click(box.FindGameObject("ok_button"));
			Assert.True(closed);
			Assert.False(MessageBoxScreen.Get().IsVisible);
		}
	}
}
