// Stand-in for Unity's engine (UnityEngine.Time): game time advanced by Engine.Step, not by the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}

		/// <summary>
		/// realtimeSinceStartup follows these steps, not the wall clock, and deltaTime has no cap,
		/// unlike Unity.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void SceneLoaded() { timeSinceLevelLoad = 0f; }
	}
}
