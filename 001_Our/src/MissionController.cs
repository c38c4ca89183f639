/*
 * Singleton that tracks the mission being played and switches scenes through FadeScreen when a
 * mission starts or ends. Starting a mission records it as last played and sets WasInMission.
 * Leaving clears the current mission and loads either the base scene or a given scene. After Awake
 * and after each scene load, RunChecks reconciles the stored mission with the loaded scene,
 * recovering the mission by scene name when needed.
 */
using UnityEngine;
using System;
using Our.UI;

namespace Our
{
	//=================================================================================================================//
	/// <summary>
	/// It controlls missions
	/// </summary>
	public class MissionController : MonoBehaviour
	{
		private const string TAG = "MissionController: ";

		/// <summary>
		/// Raised only by the ID overload of StartMission, before the scene load begins.
		/// </summary>
		public Action<MissionConfiguration> OnMissionStarted;
		/// <summary>
		/// Raised only by the parameterless LeaveMission, while the mission is still set; the
		/// argument may be null.
		/// </summary>
		public Action<MissionConfiguration> OnMissionLeft;

		private static MissionController _Instance;

		public MissionConfiguration CurrentMissionData { get; private set; }
		public bool WasInMission { get; private set; }

		[SerializeField]
		[Tooltip("Scene with base - default scene to be loaded when leaving a mission.")]
		private string _BaseSceneName = "military_base";

		//=============================================================================================================//
		public static MissionController Get()
		{
			return _Instance;
		}

		//=============================================================================================================//
		public void StartMission(string missionID)
		{
			// An unknown ID falls back to leaving, so OnMissionLeft fires and the base scene
			// loads.
			MissionConfiguration missionData = GameData.Get().MissionDatabaseHandler.FindMissionData(missionID);
			if (missionData == null)
			{
				Debug.Log(TAG + "MissionID " + missionID + " not found, loading map: " + _BaseSceneName);
				LeaveMission();
				return;
			}
			else
			{
				if (OnMissionStarted != null)
				{
					OnMissionStarted(missionData);
				}
				StartMission(missionData);
			}
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void StartMission(MissionConfiguration missionData)
		{
			// The mission is stored before the fade so RunChecks in the new scene can compare its
			// SceneName with the scene that actually loaded.
			GameData.Get().MissionDatabaseHandler.SetLastPlayedMissionID(missionData.MissionID);
			CurrentMissionData = missionData;
			WasInMission = true;
			FadeScreen.StartFade();
			FadeScreen.LoadSceneWhenFadedOut(CurrentMissionData.SceneName);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void LeaveMission()
		{
			if (OnMissionLeft != null)
			{
				OnMissionLeft(CurrentMissionData);
			}
			LeaveMission(_BaseSceneName);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void LeaveMission(string nextSceneName)
		{
			// Cleared before the next scene loads; there, RunChecks finds a mission only if a
			// combat scene matches one by scene name.
			CurrentMissionData = null;
			FadeScreen.StartFade();
			FadeScreen.LoadSceneWhenFadedOut(nextSceneName);
		}

		//=============================================================================================================//
		public void ClearWasInMissionFlag()
		{ 
			// A missing flag is only logged; the flag is cleared either way.
			if (!WasInMission)
			{
				Debug.LogError(TAG + "Cannot clear 'was in mission' flag!");
			}
			WasInMission = false;
		}

		//=============================================================================================================//
		protected void Awake()
		{
			// A second instance logs an error and skips RunChecks, but it is not destroyed here.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			RunChecks();
		}

		//-------------------------------------------------------------------------------------------------------------//
		protected void OnLevelWasLoaded(int level)
		{
			RunChecks();
		}

		//=============================================================================================================//
		private void RunChecks()
		{
			// Runs only for the registered instance (or before any is registered) and only in play
			// mode.
			if (_Instance == this || _Instance == null)
			{
				if (Application.isPlaying)
				{
					CombatSceneController sceneController = CombatSceneController.Get();
					// Scenes with no combat controller, the defense editor and multiplayer combat
					// are not single-player missions. Stored data found there is reported but left
					// in place.
					if (sceneController == null
						|| sceneController is DefenseEditorController
						|| sceneController is MultiplayerCombatSceneController)
					{ 
						if (CurrentMissionData != null)
						{
							Debug.LogError(TAG + "No mission data should be stored for this scene!", gameObject);
						}
					}
					else
					{
						// A mismatch drops the stored mission. The lookup below then takes the
						// first mission whose SceneName equals the loaded scene, which also covers
						// opening a mission scene directly.
						if (CurrentMissionData != null && CurrentMissionData.SceneName != Application.loadedLevelName)
						{
							Debug.LogError(TAG + "Current scene name {0} and the one stored in current mission data {1} are different!".Format_(Application.loadedLevelName, CurrentMissionData.SceneName));
							CurrentMissionData = null;
						}

						if (CurrentMissionData == null)
						{
							MissionDatabaseHandler db = GameData.Get().MissionDatabaseHandler;
							CurrentMissionData = db.FindMissionData((MissionConfiguration m) => {
								return m.SceneName == Application.loadedLevelName;
							});
						}

						if (CurrentMissionData == null)
						{
							Debug.LogError(TAG + "There is no mission data! Cannot calculate rewards!", gameObject);
						}
					}
				}
			}
		}
	}
}
