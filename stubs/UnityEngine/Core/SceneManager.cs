// Stand-in for Unity's engine (UnityEngine.SceneManagement): scene loads run the builder the host registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine._ActiveSceneIndex, name = Engine._ActiveSceneName }; }
		public static void LoadScene(int sceneBuildIndex) { Engine.StartSceneLoad(sceneBuildIndex, null, false); }
		public static void LoadScene(string sceneName) { Engine.StartSceneLoad(0, sceneName, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.StartSceneLoad(sceneBuildIndex, null, true); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.StartSceneLoad(0, sceneName, true); }
	}
}
