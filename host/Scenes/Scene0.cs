// Scene 0, the loader: GameLoader (splash, progress, loads scene 1), OBBDownloadController (expansion files) and its tester.
using Our;
using UnityEngine;

namespace Host
{
	public static partial class Scene0
	{
		public static void Build()
		{
			GameObject loader = SceneUtil.Create("GameLoader", null);
			GameLoader gameLoader = loader.AddComponent<GameLoader>();
			SceneUtil.Set(gameLoader, "_SplashBackground", Resources.Load<Texture>("Splash/splash_background"));
			SceneUtil.Set(gameLoader, "_ProgressTexture", Resources.Load<Texture>("Splash/progress_bar"));

			GameObject obb = SceneUtil.Create("OBBDownloadController", null);
			// The plugin stand-in needs no real key; this one only passes the controller's length check.
			SceneUtil.Set(obb.AddComponent<OBBDownloadController>(), "_PublicBase64Key", "stand-in-public-key");

			// A debug object, on in a development build only, as the testers of scene 1: it reads the controller above.
			GameObject tester = SceneUtil.Create("OBBDownloaderControllerTester", null);
			tester.SetActive(Debug.isDebugBuild);
			tester.AddComponent<OBBDownloaderControllerTester>();
		}
	}
}
