// A mission scene (its name is MissionConfiguration.SceneName in the mission data). The part file MissionScene.Mission.cs
// adds the mission's objects.
namespace Host
{
	public static partial class MissionScene
	{
		public const string Name = "mission";

		public static void Build()
		{
			AddMission();
		}

		static partial void AddMission();
	}
}
