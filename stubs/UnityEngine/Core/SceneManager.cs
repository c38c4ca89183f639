// Stand-in for Unity's engine (UnityEngine.SceneManagement): scene loads run the builder the host registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Engine.StartSceneLoad(sceneBuildIndex, null, false); }
		public static void LoadScene(string sceneName) { Engine.StartSceneLoad(0, sceneName, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.StartSceneLoad(sceneBuildIndex, null, true); }
	}
}
