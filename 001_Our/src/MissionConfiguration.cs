/*
 * Describes one mission as serializable data (name, scene, star time limits, reward pool,
 * recommended level) and converts a finish time into stars and stars into a reward. The player's
 * best star count is kept in GameSaveController under a per-mission key. The reward-difference
 * methods read that saved value so only newly earned stars pay out. Saving a result goes through
 * SetPlayerStarResult, which stores the value first and then has the MissionDatabaseHandler
 * recompute locks and notify listeners. Lock and open state are also kept by that handler.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
	//=================================================================================================================//
	[Serializable]
	[TableEditorRowLevelData]
	[JsonObject(MemberSerialization.OptIn)]
	public class MissionConfiguration
	{
		//=================================================================================================================//
		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class RewardData
		{
			[SerializeField]
			[JsonProperty]
			[FormerlySerializedAs("_SoftCurrency")]
			public int _Coins;

			[JsonProperty]
			[SerializeField]
			public int _Resources;

			/// <summary>
			/// Scales both amounts by c and rounds each to the nearest integer, returning a new
			/// object and leaving the operand unchanged; e.g. 10 coins times 1.5 gives 15.
			/// </summary>
			public static RewardData operator *(RewardData reward, float c)
			{
				RewardData res = new RewardData();
				res._Coins = Mathf.RoundToInt( (float)reward._Coins * c);
				res._Resources = Mathf.RoundToInt((float)reward._Resources * c);
				return res;
			}
		}



		private const string TAG = "MissionConfiguration: ";

		


		/// <summary>
		/// CalculateRewardForStars pays the whole pool at this count or above, and
		/// CalcStarCountForTime never returns more.
		/// </summary>
		public const int _MaxStars = 3;
		private const string _PlayerStarResultSaveKeyBase = "missions/{0}/player_best_result";






		[JsonProperty]
		[SerializeField]
		private string _MissionName = string.Empty;
		public string MissionName { get { return _MissionName; } }

		[JsonProperty]
		[TextArea]
		[SerializeField]
		[UseCustomDrawer]
		private string _MissionDescription = string.Empty;
		public string MissionDescription { get { return _MissionDescription; } }

		[JsonProperty]
		[SerializeField]
		private string _MissionID = string.Empty;
		public string MissionID { get { return _MissionID; } }


		[SerializeField]
		[JsonProperty]
		private string _SceneName = string.Empty;
		public string SceneName { get { return _SceneName; } }


		[SerializeField]
		[JsonProperty]
		[Time(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
		[Tooltip("Time in which mission must be finished for first objective (second star). [s]")]
		private int _TimeForFirstObjective = 70;
		public int TimeForFirstObjective { get { return _TimeForFirstObjective; } }

		[SerializeField]
		[JsonProperty]
		[Time(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
		[Tooltip("Time in which mission must be finished for second objective (third star). [s]")]
		private int _TimeForSecondObjective = 30;
		public int TimeForSecondObjective { get { return _TimeForSecondObjective; } }

		[JsonProperty]
		[SerializeField]
		private bool _AllwaysGainAllObjectives;
		public bool AllwaysGainAllObjectives { get { return _AllwaysGainAllObjectives; } }

		[JsonProperty]
		[SerializeField]
		private float _ObjectiveHealth = 100f;
		public float ObjectiveHealth { get { return _ObjectiveHealth; } }

		[ExpandColumn]
		[JsonProperty]
		[SerializeField]
		private RewardData _RewardPool = new RewardData();
		public RewardData RewardPool {  get { return _RewardPool; } }

		[JsonProperty]
		[SerializeField]
		private int _RecommendedPlayerLevel;
		public int RecommendedPlayerLevel { get { return _RecommendedPlayerLevel; } }

		/// <summary>
		/// Not serialized; MissionDatabaseHandler.UpdateMissionLocks sets it at runtime, so it
		/// reads false until that runs.
		/// </summary>
		public bool IsLocked { get; private set; }

		
		//=============================================================================================================//
		public RewardData CalculateRewardForStars(int numStars)
		{
			// Zero or fewer stars give nothing. One or two stars give a floored share of the pool,
			// using the split from the global MissionDatabaseHandler: the first-star fraction,
			// plus the second-star fraction for two. Three or more give the full pool. With the
			// default 0.2/0.35 split and 100 coins, one star yields 20 and two yield 55.
			RewardData res = new RewardData();

			if (numStars < 1)
			{
				res._Coins = 0;
				res._Resources = 0;
			}
			else if (numStars < _MaxStars)
			{
				MissionDatabaseHandler db = GameData.Get().MissionDatabaseHandler;
                float mod = db._RewardPoolSplitConfiguration._FirstStar;
				if (numStars == 2)
				{
                    mod += db._RewardPoolSplitConfiguration._SecondStar;
				}
				res._Coins = Mathf.FloorToInt((float)RewardPool._Coins * mod);
				res._Resources = Mathf.FloorToInt((float)RewardPool._Resources * mod);
			}
			else
			{
				res._Coins = RewardPool._Coins;
				res._Resources = RewardPool._Resources;
			}

			return res;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public RewardData CalculateRewardForStarsDifference(int previousStarsCount, int newStarsCount)
		{
			// The extra payout is the difference of the two cumulative rewards, and no gain or a
			// drop gives zero; e.g. 100 coins, previous 1 star, new 3 stars: 100 - 20 = 80.
			RewardData res = new RewardData();

			if (newStarsCount > previousStarsCount)
			{
				RewardData prev = CalculateRewardForStars(previousStarsCount);
				RewardData next = CalculateRewardForStars(newStarsCount);
				res._Coins = next._Coins - prev._Coins;
				res._Resources = next._Resources - prev._Resources;
			}
			else
			{
				res._Coins = 0;
				res._Resources = 0;
			}

			return res;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public RewardData CalculateRemainingRewardForStars(int currentNumStars)
		{
			// This is what is still obtainable by going from the given count up to the maximum
			// star count.
			return CalculateRewardForStarsDifference(currentNumStars, _MaxStars);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public RewardData CalculateRewardForNewStarsCount(int newStarsCount)
		{
			// Compares against the saved best, so replaying at or below the best result pays
			// nothing.
			return CalculateRewardForStarsDifference(GetPlayerStarResult(), newStarsCount);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public int GetPlayerStarResult()
		{
			// 0 is returned when nothing is saved, which the rest of the code treats as not
			// completed.
			return GameSaveController.Get().GetInt(GetPlayerStarResultSaveKey(), 0);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void SetPlayerStarResult(int numStars)
		{
			// Keeps the larger of the new and saved counts so the best result never drops. The
			// save must happen before both handler calls, because they read the stored value back
			// through GetPlayerStarResult.
			GameSaveController.Get().SetInt(GetPlayerStarResultSaveKey(), Mathf.Max(numStars, GetPlayerStarResult()));
			GameData.Get().MissionDatabaseHandler.UpdateMissionLocks();
			GameData.Get().MissionDatabaseHandler.OnMissionStarsUpdated(this);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public void SetLocked(bool locked)
		{
			IsLocked = locked;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public string GetPlayerStarResultSaveKey()
		{
			// The key is derived from MissionID, so missions sharing an ID share one saved result.
			return _PlayerStarResultSaveKeyBase.Format_(MissionID);
		}

		//-------------------------------------------------------------------------------------------------------------//
		public int CalcStarCountForTime(float seconds)
		{ 
			// Rounds to the nearest whole second before the integer limits are applied.
			return CalcStarCountForTime(Mathf.RoundToInt(seconds));
		}

		//-------------------------------------------------------------------------------------------------------------//
		public int CalcStarCountForTime(int seconds)
		{ 
			int res;
			// Finishing always gives one star, and each time limit not exceeded adds one; with the
			// defaults 70 and 30, 50 s gives 1+1+0 = 2, 30 s gives 3 and 80 s gives 1. The
			// all-objectives flag skips the timing.
			if (AllwaysGainAllObjectives)
			{
				res = _MaxStars;
			}
			else
			{
				res = 1
					+ (seconds > _TimeForFirstObjective ? 0 : 1)
					+ (seconds > _TimeForSecondObjective ? 0 : 1);
			}
			return res;
		}

		//-------------------------------------------------------------------------------------------------------------//
		public float CalcTimeToLoseNextStar(float currentTimeSeconds)
		{
			float res;

			// Returns the seconds left before the next limit is crossed. With the defaults, 20 s
			// returns 10 and 50 s returns 20. Past the first limit there is no star left to lose,
			// so NaN is returned and callers must test for it with float.IsNaN.
			if (currentTimeSeconds <= _TimeForSecondObjective)
			{
				res = _TimeForSecondObjective - currentTimeSeconds;
			}
			else if (currentTimeSeconds <= _TimeForFirstObjective)
			{
				res = _TimeForFirstObjective - currentTimeSeconds;
			}
			else
			{
				res = float.NaN;
			}

			return res;
		}


        //-------------------------------------------------------------------------------------------------------------//
        public bool IsOpened()
        { 
            // Open state, its rules and the opening action all live in the MissionDatabaseHandler;
            // these three methods only forward to it.
            return GameData.Get().MissionDatabaseHandler.IsMissionOpened(this);
        }

        //-------------------------------------------------------------------------------------------------------------//
        public bool CanBeOpened()
        {
            return GameData.Get().MissionDatabaseHandler.CanBeMissionOpened(this);
        }

        //-------------------------------------------------------------------------------------------------------------//
        public void Open()
        { 
            GameData.Get().MissionDatabaseHandler.OpenMission(this);
        }
	}
}
