// Scene 1, core part: the app's services that live for the whole run (each keeps itself with DontDestroyOnLoad) and the
// splash, which moves on to the base scene once nothing holds it. Localisation needs no object: its language asset is
// loaded from Resources/Localisation/ on first use.
using Our;
using Our.UI;
using Utilities.Concurrency;

namespace Host
{
	public static partial class Scene1
	{
		static partial void AddCore()
		{
			SceneUtil.Create("App", null, typeof(App), typeof(MissionController), typeof(AnalyticsEventSender));
			SceneUtil.Create("GameController", null, typeof(GameController));
			SceneUtil.Create("ActionScheduler", null, typeof(ActionScheduler));
			SceneUtil.Create("ThreadingHelper", null, typeof(ThreadingHelper));
			SceneUtil.Create("TCSoundManager", null, typeof(TCSoundManager));
			SceneUtil.Create("DebugManager", null, typeof(DebugManager));
			SceneUtil.Create("SplashScreen", null, typeof(SplashScreen));
		}
	}
}
