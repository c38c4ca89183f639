// Scene 1, guidance part: the splash's message screen (SplashSceneMessageScreen with its header and message labels), which
// holds the splash while the cloud start reads the server's critical messages and shows each for 5 s; it switches itself
// off while the save is offline. And the rate-us prompt's controller (RateApplicationController, kept with
// DontDestroyOnLoad), which takes the buttons of the rate-us popup (loaded on demand: Resources/Screens/RateUsPopupScreen)
// each time that popup opens.
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scene1
	{
		static partial void AddGuidance()
		{
			GameObject messageScreen = SceneUtil.Create("SplashSceneMessageScreen", null, typeof(RectTransform));
			messageScreen.SetActive(false);
			SceneUtil.Create("header_text", messageScreen.transform, typeof(RectTransform), typeof(Text));
			SceneUtil.Create("message_text", messageScreen.transform, typeof(RectTransform), typeof(Text));
			messageScreen.AddComponent<SplashSceneMessageScreen>();
			messageScreen.SetActive(true);

			SceneUtil.Create("RateApplicationController", null, typeof(RateApplicationController));
		}
	}
}
