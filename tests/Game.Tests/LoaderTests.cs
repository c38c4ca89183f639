using System.Linq;
using Our;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The start: scene 0's GameLoader preloads the game data and loads scene 1, which it lets activate only when both
	/// are ready; and the lookups by name that the screens rest on.
	/// </summary>
	public class LoaderTests
	{
		private int _SceneOneBuilds;

		public LoaderTests()
		{
			Engine.Reset();
			Engine.RegisterScene(0, "game_loader", () => new GameObject("GameLoader").AddComponent<GameLoader>());
			Engine.RegisterScene(1, "app_root", () => _SceneOneBuilds++);
		}

		[Fact]
		public void GameLoader_ActivatesSceneOneOnceTheDataAndTheSceneAreLoaded()
		{
			SceneManager.LoadScene(0);
			Engine.Step();

			// The first frame only draws the splash: nothing is loading yet.
			Assert.Equal("game_loader", Application.loadedLevelName);
			Assert.Equal(0f, GameDataBase.GetPreloadProgress());

			// The second OnGUI starts the data preload and the scene load; scene 1 waits for both.
			Engine.Step();
			Engine.Step();
			Assert.True(GameDataBase.GetPreloadProgress() > 0f);
			Assert.Equal("game_loader", Application.loadedLevelName);
			Assert.Equal(0, _SceneOneBuilds);

			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "app_root", 5f));
			Assert.True(GameDataBase.IsPreloadDone());
			Assert.NotNull(GameDataBase.Get());
			Assert.Equal(1, _SceneOneBuilds);
			Assert.Null(Object.FindObjectOfType<GameLoader>());
		}

		[Fact]
		public void FindGameObject_PrefersTheShallowestChildOfThatName()
		{
			GameObject root = new GameObject("Screen");
			GameObject panel = new GameObject("Panel");
			panel.transform.SetParent(root.transform);
			new GameObject("Title").transform.SetParent(panel.transform);
			GameObject title = new GameObject("Title");
			title.transform.SetParent(root.transform);

			Assert.Same(title, root.FindGameObject("Title"));
			Assert.Null(root.FindGameObject("Screen"));
		}

		[Fact]
		public void GetOrAddComponentInChildren_FindsAnInactiveChildsComponentBeforeAddingOne()
		{
			GameObject root = new GameObject("Screen");
			GameObject child = new GameObject("Hidden");
			child.transform.SetParent(root.transform);
			BoxCollider existing = child.AddComponent<BoxCollider>();
			child.SetActive(false);

			Assert.Same(existing, root.GetOrAddComponentInChildren<BoxCollider>());
			Assert.Same(root.GetOrAddComponent<BoxCollider>(), root.GetOrAddComponent<BoxCollider>());
			Assert.Equal(2, root.GetComponentsInChildren<BoxCollider>(true).Length);
		}
	}
}
