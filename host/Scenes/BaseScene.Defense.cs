// Base scene, defense part: the defense editor the base holds. Its controller is a combat scene controller on the
// defense grid whose command points do not come back by themselves (the layout spends them); beside it the obstacle
// manager and the ground the editor deselects on. Its screens go under the GUI root (after the screens part), with the
// spawn buttons the edit screen makes for each built emplacement (a plain one, and one for obstacles).
using System;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class BaseScene
	{
		static partial void AddDefense()
		{
			SceneUtil.Create("DefenseGrid", null, typeof(Our.Grid));
			GameObject editor = SceneUtil.Create("DefenseEditorController", null, typeof(ActionCentral), typeof(DefenseEditorController));
			SceneUtil.Set(editor.GetComponent<DefenseEditorController>(), "_CommandPointsPerSecond", 0f);
			SceneUtil.Create("ObstacleManager", null, typeof(ObstacleManager));
			SceneUtil.Create("GroundUIColliderDefenseEditor", null, typeof(GroundUIColliderDefenseEditor));

			Transform root = GameObject.Find("UIRoot").transform;
			foreach (Type screen in new[] { typeof(MilitaryBaseControllScreen), typeof(DefenseEditorStatusBarScreen), typeof(DefenseEditorEditScreen),
				typeof(DefenseEditorPreviewOpponentScreen), typeof(DefenseEditorEmplacementInfoScreen) })
				SceneUtil.Create(screen.Name, root, typeof(RectTransform), screen);

			DefenseEditorEditScreen editScreen = root.GetComponentInChildren<DefenseEditorEditScreen>(true);
			SceneUtil.Set(editScreen, "_EmplacementButtonPrefab", SpawnButtonPrefab(typeof(DefenseEditorSpawnButtonBase)));
			SceneUtil.Set(editScreen, "_ObstacleButtonPrefab", SpawnButtonPrefab(typeof(DefenseEditorSpawnButtonObstacle)));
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
