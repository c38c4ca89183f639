// Scene 1, data part: the save (GameSaveController; offline on PlayerPrefs by the game's default, in which case it also
// initialises the game data) and PlayerDataController, whose Update runs the game data timers (upgrades, healing,
// skills, scout missions). The game keeps no pump of its own across scenes, so the one made here is kept for the run.
// The debug menu (the cheats) is switched on in a development build (--debug) only.
using Our;
using UnityEngine;

namespace Host
{
	public static partial class Scene1
	{
		static partial void AddData()
		{
			SceneUtil.Create("GameSaveController", null, typeof(GameSaveController));
			Object.DontDestroyOnLoad(SceneUtil.Create("PlayerDataController", null, typeof(PlayerDataController)));

			// The debug menu, to which PlayerDataController adds its cheats, is a debug object: on in a development build only.
			GameObject debugMenu = SceneUtil.Create("DebugMenu", null);
			debugMenu.SetActive(Debug.isDebugBuild);
			debugMenu.AddComponent<DebugMenu>();
		}
	}
}
