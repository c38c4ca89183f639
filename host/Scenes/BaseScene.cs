// The base scene "military_base" (MissionController._BaseSceneName, SplashScreen._NextLevelName). Each part is added by
// the part file of the helper that owns it (BaseScene.Controllers.cs, BaseScene.Screens.cs, BaseScene.Buildings.cs,
// BaseScene.Defense.cs, BaseScene.Services.cs, BaseScene.Guidance.cs).
namespace Host
{
	public static partial class BaseScene
	{
		public const string Name = "military_base";

		public static void Build()
		{
			AddControllers();
			AddScreens();
			AddBuildings();
			AddDefense();
			AddServices();
			AddGuidance();
		}

		static partial void AddControllers();
		static partial void AddScreens();
		static partial void AddBuildings();
		static partial void AddDefense();
		static partial void AddServices();
		static partial void AddGuidance();
	}
}
