// Base scene, defense part: the defense editor the base holds. Its controller is a combat scene controller on the
// defense grid whose command points do not come back by themselves (the layout spends them), with the effects manager
// of its pickup particles; beside it the obstacle manager and the ground the editor deselects on. Its screens go under the GUI root (after the screens part), with the
// spawn buttons the edit screen makes for each built emplacement (a plain one, and one for obstacles). The emplacements'
// prefabs are what the game data refers to; a data handler without one gets the prefab of its name, where there is one
// (each with the HUD button that picks the placed emplacement). The intelligence screen's row is set here too.
using System;
using System.IO;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static partial void AddDefense()
		{
			UseEmplacementPrefabs();
			// The placed emplacements' HUD buttons read the event system's drag threshold.
			if (EventSystem.current == null)
				SceneUtil.Create("EventSystem", null, typeof(EventSystem));
			SceneUtil.Create("DefenseGrid", null, typeof(Our.Grid));
			// With the effects manager that shows a placed emplacement's pickup particles (their art: a blank placeholder).
			GameObject editor = SceneUtil.Create("DefenseEditorController", null, typeof(ActionCentral), typeof(DefenseEditorController), typeof(EffectsManager));
			SceneUtil.Set(editor.GetComponent<DefenseEditorController>(), "_CommandPointsPerSecond", 0f);
			SceneUtil.Set(editor.GetComponent<DefenseEditorController>(), "_EmplacementPickupParticles", Resources.Load<ParticleSystem>("Prefabs/Effects/EmplacementPickup").gameObject);
			SceneUtil.Create("ObstacleManager", null, typeof(ObstacleManager));
			// The obstacles and mud traps are not upgraded in the workshop: their level follows the player's level.
			SceneUtil.Create("EmplacementNoUpgradeLevelController", null, typeof(EmplacementNoUpgradeLevelController));
			SceneUtil.Create("GroundUIColliderDefenseEditor", null, typeof(GroundUIColliderDefenseEditor));

			Transform root = GameObject.Find("UIRoot").transform;
			foreach (Type screen in new[] { typeof(MilitaryBaseControllScreen), typeof(DefenseEditorStatusBarScreen), typeof(DefenseEditorEditScreen),
				typeof(DefenseEditorPreviewOpponentScreen), typeof(DefenseEditorEmplacementInfoScreen) })
				SceneUtil.Create(screen.Name, root, typeof(RectTransform), screen);

			// The base's control screen is part of the HUD the scene is saved with open.
			SceneUtil.Create("OpenedDefenseScreens", null, typeof(OpenedOnStart)).GetComponent<OpenedOnStart>()._Screens =
				new ScreenBase[] { root.GetComponentInChildren<MilitaryBaseControllScreen>(true) };

			DefenseEditorEditScreen editScreen = root.GetComponentInChildren<DefenseEditorEditScreen>(true);
			SceneUtil.Set(editScreen, "_EmplacementButtonPrefab", SpawnButtonPrefab(typeof(DefenseEditorSpawnButtonBase)));
			SceneUtil.Set(editScreen, "_ObstacleButtonPrefab", SpawnButtonPrefab(typeof(DefenseEditorSpawnButtonObstacle)));

			// The intelligence screen (made with the base's screens) lists war reports and the leaderboard in rows.
			SceneUtil.Set(root.GetComponentInChildren<IntelligenceScreen>(true), "_RowPrefab", Template<Text>("intelligence_row"));
		}

		internal static void UseEmplacementPrefabs()
		{
			foreach (EmplacementDataHandlerBase emplacement in GameData.Get().GetAllDataHandlersOfType<EmplacementDataHandlerBase>().Values)
			{
				string prefab = "Prefabs/" + emplacement.GameDataTypeID;
				if (emplacement.SpawnPrefab == null && File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", prefab + ".json")))
					SceneUtil.Set(emplacement, "_SpawnPrefab", Resources.Load<GameObject>(prefab));
			}
		}

		//! An inactive button object the edit screen copies (as a prefab would be).
		static Component SpawnButtonPrefab(Type button)
		{
			GameObject prefab = SceneUtil.Create(button.Name, null, typeof(RectTransform), typeof(Image), typeof(NewRequiredComponentsWithID));
			prefab.SetActive(false);
			return prefab.AddComponent(button);
		}
	}
}
