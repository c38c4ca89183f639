/*
 * Holds every mission set along with the unlock, reward-split and warning settings. It keeps
 * per-player state in GameSaveController: the last played mission ID, how often the
 * recommended-level warning was shown, and a SaveStringSet of missions opened without being
 * completed. Initialize loads that state and computes locks, and MissionConfiguration calls
 * UpdateMissionLocks and OnMissionStarsUpdated whenever a best result is saved. Lookups and lock
 * computation treat all sets as one flat sequence, set by set, so list position decides which
 * duplicate is found first and which mission unlocks next.
 */
using System;
using System.Collections.Generic;
using Our.TableEditor;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	//=================================================================================================================//
	[JsonObject(MemberSerialization.OptIn)]
	public class MissionDatabaseHandler : GameDataHandlerBase
	{
		//=================================================================================================================//
		[Serializable]
		public class RewardPoolSplitConfiguration
		{
			/// <summary>
			/// Share of a mission's pool paid for one star. The second-star share is added on top
			/// for two stars, and three stars pay the whole pool, so with 0.2 and 0.35 the third
			/// star adds the remaining 0.45.
			/// </summary>
			[SerializeField]
			[JsonProperty]
			public float _FirstStar = 0.2f;

			[SerializeField]
			[JsonProperty]
			public float _SecondStar = 0.35f;
		}



		/// <summary>
		/// Receives the total star count over all missions after any mission's best result is
		/// saved.
		/// </summary>
		public event Action<int> _OnMissionStarsUpdated;

		private const string TAG = "MissionDatabaseHandler: ";
		private const string _LastPlayerMissionIDSaveKey = "missions/LastPlayedMissionID";
		private const string _RecommendedLevelWarningCountSaveKey = "missions/RecommendedLevelWarningCount";
		private const string _UnlockedOpenedMissionsSaveKey = "missions/unlocked_opened";



		[JsonProperty]
		[SerializeField]
		[Tooltip("How many missions is unlocked at clean save.")]
		private int _FirstUnlockedMissionsCount;

		[SerializeField]
		[Tooltip("How many times user can be shown warning about recommended level before starting a mission. Zero means that user won't be never warning and negative number means infinity times.")]
		[JsonProperty]
		private int _MaxRecommendedLevelWarningCount;

		[Tooltip("How should be rewards distributed according number of stars user obtained.")]
		[JsonProperty]
		[SerializeField]
		public RewardPoolSplitConfiguration _RewardPoolSplitConfiguration;


		[JsonProperty]
		[SerializeField]
		[RowDataContainer]
		public List<MissionConfigurationSet> _MissionSets;

		public override string GameDataTypeID { get { return "MissionDatabase"; } }
		/// <summary>
		/// Raised by OpenMission after a mission ID has been added to the opened set.
		/// </summary>
		public Action<MissionConfiguration> _OnMissionUnlockedOpened;

		private string _LastPlayedMissionID;

		private int _CurrentRecommendedLevelWarningCount;
		/// <summary>
		/// IDs of missions opened but not completed; an entry is removed once its mission earns a
		/// star.
		/// </summary>
		private SaveStringSet _UnlockedOpenedMissions;



		//=============================================================================================================//
		public MissionDatabaseHandler()
		{
			// Defaults for a new handler: two missions unlocked at the start and up to ten
			// recommended-level warnings.
			_LastPlayedMissionID = string.Empty;
			_UnlockedOpenedMissions = new SaveStringSet(_UnlockedOpenedMissionsSaveKey);
			_FirstUnlockedMissionsCount = 2;
			_MaxRecommendedLevelWarningCount = 10;
			_RewardPoolSplitConfiguration = new RewardPoolSplitConfiguration();
			_MissionSets = new List<MissionConfigurationSet>();
        }

		//-------------------------------------------------------------------------------------------------------------//
        public string LastPlayedMissionID
		{
			get { return _LastPlayedMissionID; }
			private set { _LastPlayedMissionID = value; }
		}

		//-------------------------------------------------------------------------------------------------------------//
		public override void Initialize()
		{
			// Saved counters and the opened set are loaded before locks are computed and the
			// fallback below runs.
			base.Initialize();
			Initialize_RecommendedLevelWarningCount();
			Initialize_UnlockedOpenedMissions();
			LastPlayedMissionID = GameSaveController.Get().GetString(_LastPlayerMissionIDSaveKey, string.Empty);
			UpdateMissionLocks();

			string lastCompletedMissionID = string.Empty;
			// With no saved ID, picks the last mission with stars that comes before the first
			// mission without; e.g. A(3 stars), B(1), C(0) gives B. If the first mission has no
			// stars the ID stays empty, and if every mission has stars the loop ends without a
			// choice. The chosen ID is held in memory only and is not saved.
			if (LastPlayedMissionID.IsEmptyOrNull())
			{
				for (int missionSetIter = 0; LastPlayedMissionID.IsEmptyOrNull() && missionSetIter < _MissionSets.Count; missionSetIter++)
				{
					MissionConfigurationSet missionSet = _MissionSets[missionSetIter];
					for (int missionIter = 0; LastPlayedMissionID.IsEmptyOrNull() && missionIter < missionSet._MissionConfigurationList.Count; missionIter++)
					{
						MissionConfiguration mission = missionSet._MissionConfigurationList[missionIter];
						if (mission.GetPlayerStarResult() > 0)
						{
							lastCompletedMissionID = mission.MissionID;
						}
						else
						{
							LastPlayedMissionID = lastCompletedMissionID;
							return;
						}
					}
				}
			}
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void SetLastPlayedMissionID(string missionID)
		{
			// Updated in memory and written to the save right away.
			LastPlayedMissionID = missionID;
			GameSaveController.Get().SetString(_LastPlayerMissionIDSaveKey, LastPlayedMissionID);
		}

		//=============================================================================================================//
		public MissionConfiguration FindLastPlayedMissionData()
		{
			return FindMissionData(LastPlayedMissionID);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public MissionConfiguration FindFirstNotCompletedMission()
		{
			// First mission in flat order with no saved stars, or null when every mission has at
			// least one.
			MissionConfiguration res = null;
			for (int missionSetIter = 0; res == null && missionSetIter < _MissionSets.Count; missionSetIter++)
			{
				MissionConfigurationSet missionSet = _MissionSets[missionSetIter];
				for (int missionIter = 0; res == null && missionIter < missionSet._MissionConfigurationList.Count; missionIter++)
				{
					MissionConfiguration mission = missionSet._MissionConfigurationList[missionIter];
					if (mission.GetPlayerStarResult() == 0)
					{
						res = mission;
					}
				}
			}
			return res;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public MissionConfiguration FindMissionData(Predicate<MissionConfiguration> match, out MissionConfigurationSet missionSet)
		{
			// Sets are searched in order and List.Find returns the first match within a set, so
			// with duplicate IDs the earliest wins; when nothing matches, both the result and
			// missionSet are null.
			MissionConfiguration res = null;
			missionSet = null;
			for (int missionSetIter = 0; res == null && missionSetIter < _MissionSets.Count; missionSetIter++)
			{
				MissionConfigurationSet currentMissionSet = _MissionSets[missionSetIter];
				res = currentMissionSet._MissionConfigurationList.Find(match);
				if (res != null)
				{ 
					missionSet = currentMissionSet;
				}
			}
			return res; 
		}

		//-------------------------------------------------------------------------------------------------------------//
		public MissionConfiguration FindMissionData(Predicate<MissionConfiguration> match)
		{
			MissionConfigurationSet missionSet;
			return FindMissionData(match, out missionSet);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public MissionConfigurationSet FindMissionSetData(MissionConfiguration missionConfiguration)
		{
			MissionConfigurationSet missionSet;
			// Matches by MissionID rather than by reference, so the set returned is that of the
			// first mission carrying that ID.
			FindMissionData((MissionConfiguration m) => { return m.MissionID == missionConfiguration.MissionID; }, out missionSet);
			return missionSet;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public MissionConfiguration FindMissionData(string missionID)
        { 
			return FindMissionData((MissionConfiguration m) => { return m.MissionID == missionID; });
        }

		//-------------------------------------------------------------------------------------------------------------//
		private int CalcAllGainedMissionStars()
		{
			// Sum of each mission's stored best result across all sets.
			int res = 0;
			for (int missionSetIter = 0; missionSetIter < _MissionSets.Count; missionSetIter++)
			{
				MissionConfigurationSet currentMissionSet = _MissionSets[missionSetIter];
				for (int missionIter = 0; missionIter < currentMissionSet._MissionConfigurationList.Count; missionIter++)
				{
					MissionConfiguration mission = currentMissionSet._MissionConfigurationList[missionIter];
					res += mission.GetPlayerStarResult();
				}
			}
			return res;
		}

		//=================================================================================================================//
		public void OnMissionStarsUpdated(MissionConfiguration mission)
		{
			// The opened-set entry is dropped first, since a mission with stars counts as opened
			// anyway. The total is computed only when the event has subscribers.
			OnMissionStarsUpdated_UnlockedOpenedMissions(mission);

			if (_OnMissionStarsUpdated != null)
			{
				_OnMissionStarsUpdated(CalcAllGainedMissionStars());
			}
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void UpdateMissionLocks()
		{
			// Walks missions in flat order across sets. The first _FirstUnlockedMissionsCount
			// missions are always unlocked; each later one unlocks only if the mission just before
			// it has a star. With a count of 2 and A, B, C, D all starless, A and B are unlocked
			// and C and D locked; once B gets a star, C unlocks. A mission's own star check must
			// follow its unlock decision, because the next iteration reads it.
			bool previousCompleted = true;
            int allowFirstMissions = _FirstUnlockedMissionsCount;
			for (int missionSetIter = 0; missionSetIter < _MissionSets.Count; missionSetIter++)
			{
				MissionConfigurationSet missionSet = _MissionSets[missionSetIter];
				for (int missionIter = 0; missionIter < missionSet._MissionConfigurationList.Count; missionIter++)
				{
					MissionConfiguration mission = missionSet._MissionConfigurationList[missionIter];
					bool unlocked = previousCompleted || allowFirstMissions > 0;
					previousCompleted = mission.GetPlayerStarResult() > 0;
					mission.SetLocked(!unlocked);
					allowFirstMissions--;
				}
			}
		}

		//=============================================================================================================//
		public bool CanShowRecommendedLevelWarning()
		{
			bool res;
			// A negative maximum means unlimited and zero means never; otherwise showing is
			// allowed while fewer than the maximum were shown, so with the default 10 it turns
			// false after ten shows.
			if (_MaxRecommendedLevelWarningCount < 0)
			{
				res = true;
			}
			else if (_MaxRecommendedLevelWarningCount == 0)
			{
				res = false;
			}
			else
			{
				res = _CurrentRecommendedLevelWarningCount < _MaxRecommendedLevelWarningCount;
			}
			return res;
		}

		//=============================================================================================================//
		public void OnShowRecommendedLevelWarning()
		{
			// The counter is saved on every show and reloaded by Initialize.
			_CurrentRecommendedLevelWarningCount++;
			GameSaveController.Get().SetInt(_RecommendedLevelWarningCountSaveKey, _CurrentRecommendedLevelWarningCount);
		}

		//-------------------------------------------------------------------------------------------------------------//
		private void Initialize_RecommendedLevelWarningCount()
		{
			_CurrentRecommendedLevelWarningCount = GameSaveController.Get().GetInt(_RecommendedLevelWarningCountSaveKey, 0);
		}

		//=============================================================================================================//
		public bool IsMissionOpened(MissionConfiguration mission)
		{
			// A mission with stars always counts as opened. Otherwise it must be unlocked and in
			// the opened set, so locking it again hides an opened entry without deleting it.
			return mission.GetPlayerStarResult() > 0 || (!mission.IsLocked && _UnlockedOpenedMissions.Contains(mission.MissionID));
		}

		//-------------------------------------------------------------------------------------------------------------//
		public bool CanBeMissionOpened(MissionConfiguration mission)
		{
			// True only for an unlocked mission that has no stars and is not in the opened set.
			return !IsMissionOpened(mission) && !mission.IsLocked;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void OpenMission(MissionConfiguration mission)
		{
			// Repeat calls and locked missions change nothing and raise no event.
			if (CanBeMissionOpened(mission))
            { 
                _UnlockedOpenedMissions.Add(mission.MissionID);

                if (_OnMissionUnlockedOpened != null)
                { 
                    _OnMissionUnlockedOpened(mission);
                }
            }
		}

		//-------------------------------------------------------------------------------------------------------------//
		private void OnMissionStarsUpdated_UnlockedOpenedMissions(MissionConfiguration mission)
		{
			// Removing the ID once stars exist keeps the set limited to missions opened but not
			// yet completed.
			if (mission.GetPlayerStarResult() > 0 && _UnlockedOpenedMissions.Contains(mission.MissionID))
			{ 
				_UnlockedOpenedMissions.Remove(mission.MissionID);
			}
		}

		//-------------------------------------------------------------------------------------------------------------//
		private void Initialize_UnlockedOpenedMissions()
		{
			// Reads the previously saved opened IDs under the key given in the constructor.
			_UnlockedOpenedMissions.Load();
		}
	}
}
