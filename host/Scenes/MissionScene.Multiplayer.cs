// The combat_multiplayer scene, which the defense editor loads: the attack on the opponent that matchmaking found, or
// the evaluation of the player's own defense. It is laid out as a mission scene (camera, grid, the player's units, HUD,
// pause, result), but its controller is the multiplayer one, which puts the defense (obstacles too) on the grid itself, and the
// player's objective is the gate at the grid's far end, to be destroyed in time (its health bar in the HUD).
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public static partial class MissionScene
	{
		public const string MultiplayerName = "combat_multiplayer";

		public static void BuildMultiplayer()
		{
			if (MissionController.Get() == null)
				SceneUtil.Create("MissionController", null, typeof(MissionController));
			if (EventSystem.current == null)
				SceneUtil.Create("EventSystem", null, typeof(EventSystem));
			UsePrefabs();
			BaseScene.UseEmplacementPrefabs();

			GameObject cameraObject = SceneUtil.Create("Main Camera", null, typeof(Camera), typeof(CombatCameraController));
			cameraObject.tag = "MainCamera";
			cameraObject.transform.position = new Vector3(10f, 20f, 4f);
			cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

			GameObject controller = SceneUtil.Create("MultiplayerCombatSceneController", null, typeof(MultiplayerCombatSceneController), typeof(ObjectiveManager),
				typeof(SoldierManager), typeof(CoverManager), typeof(EffectsManager));
			controller.transform.position = new Vector3(0.5f, 0f, 4.5f);
			// The defense the controller loads may hold obstacles, which register with it.
			SceneUtil.Create("ObstacleManager", null, typeof(ObstacleManager));
			// After the controller, as the scene holds them: the result screen hides its restart button in a multiplayer battle.
			AddScreens();
			// After the controller, so that leaving the battle removes the soldiers (under its soldier manager) before the grid.
			AddGrid();

			GameObject gate = SceneUtil.Create("Gate", null, typeof(DestroyGateObjective));
			gate.tag = "Objective";
			gate.transform.position = new Vector3(19.5f, 0f, 4f);
			DestroyGateObjective objective = gate.GetComponent<DestroyGateObjective>();
			objective._ForTeam = Team.Friendly;
			objective._RequiredForMissionSuccess = true;
			gate.GetComponent<DestructableObjective>()._DestructionParticlePrefab = Resources.Load<ParticleSystem>("Prefabs/Effects/GateDestruction").gameObject;	// its art: a blank placeholder
			AddHUD(gate.transform, "HUDHealth", "Prefabs/HUD/ProgressBar", typeof(HUDObjectiveHealth));
		}
	}
}
