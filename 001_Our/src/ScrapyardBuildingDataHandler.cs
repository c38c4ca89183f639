/*
 * Runs the scrapyard's scout missions on top of the common building logic. Each scout is a slot in
 * a list sized for the largest scout count of any level. A slot holds an index into _ScoutMissions
 * (or -1 when free), the rewards drawn for it, and a saved timer. Starting a mission fills the
 * lowest free slot the current level allows and starts its timer. When the timer reaches zero the
 * slot stops and waits, and collecting pays the rewards and frees the slot. Each slot change is
 * saved under keys numbered by slot, and events report starts, finishes, clears and scout counts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The scrapyard: its scouts go on scout missions, one scout a mission; a mission runs for its
	/// duration, then its rewards (coins, scrap, diamonds, or a random one of them, revealed when
	/// first shown) are collected and the scout is free again. The level gives the number of scouts
	/// and multiplies the rewards.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ScrapyardBuildingDataHandler : BuildingDataHandlerBase
	{
		const string TAG = "ScrapyardBuildingDataHandler: ";

		const string _BuildingLevelSaveKey = "Scrapyard/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Scrapyard/UpgradeTimer";
		/// <summary>
		/// The {0} in these three keys takes the slot index, so each slot has its own saved mission
		/// index, timer and revealed rewards.
		/// </summary>
		const string _MissionIndexSaveKeyBase = "Scrapyard/Missions/{0}/Index";
		const string _MissionTimerSaveKeyBase = "Scrapyard/Missions/{0}/Timer";
		const string _MissionRewardsSaveKeyBase = "Scrapyard/Missions/{0}/Rewards";

		/// <summary>
		/// Marks a slot with no mission; FindFreeSlot also returns it when no slot is free.
		/// </summary>
		const int _NoMission = -1;

		#region Types //------------------------------------------------------------------

		/// <summary>
		/// Random appears only in mission data: when a finished mission's rewards are revealed,
		/// each Random becomes Coins, Scrap or Diamonds. None pays nothing, because no reward case
		/// handles it.
		/// </summary>
		public enum ScoutMissionRewardType
		{
			None,
			Coins,
			Scrap,
			Diamonds,
			Random,
		}

		public enum ScoutMissionClass
		{
			Short,
			Medium,
			Long,
		}

		[Serializable]
		public class ScoutMissionData
		{
			[JsonProperty, SerializeField] public ScoutMissionClass _MissionClass;
			/// <summary>
			/// The number of seconds the slot timer is started with in StartScoutMission.
			/// </summary>
			[JsonProperty, SerializeField] public int _MissionDurationSecs;
			/// <summary>
			/// One entry per reward paid. A type listed twice is paid twice, each time at the full
			/// amount from the matching field below.
			/// </summary>
			[JsonProperty, SerializeField] public ScoutMissionRewardType[] _Rewards = new ScoutMissionRewardType[0];
			[JsonProperty, SerializeField] public int _CoinsReward;
			[JsonProperty, SerializeField] public int _ScrapReward;
			[JsonProperty, SerializeField] public int _DiamondsReward;

			public float MissionDurationSecs { get { return _MissionDurationSecs; } }

			/// <summary>
			/// Returns the stored array itself, so a caller that changes it changes the mission
			/// data.
			/// </summary>
			public ScoutMissionRewardType[] GetRewards()
			{
				return _Rewards;
			}
		}

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			/// <summary>
			/// The number of slots usable at this level; AllScoutsCount reads it for the current
			/// level.
			/// </summary>
			[JsonProperty, SerializeField] public int _ScoutsCount;

			// Multiplies every mission reward.
			[JsonProperty, SerializeField] public float _RewardMultiplier = 1f;
		}

		/// <summary>
		/// One scout slot. _RevealedRewards stays null until the finished mission's rewards are
		/// drawn, and becomes null again after collection.
		/// </summary>
		class OngoingMission
		{
			public int _MissionIndex = _NoMission;
			public ScoutMissionRewardType[] _RevealedRewards;
			public readonly GameDataTimer _Timer = new GameDataTimer();
		}

		#endregion

		#region Data storage //------------------------------------------------------------------

		/// <summary>
		/// Entry i holds level i + 1, so MaxBuildingLevel is the list's length.
		/// </summary>
		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		/// <summary>
		/// Slots refer to missions by their index in this list, and that index is what the save
		/// stores, so reordering the list changes what saved slots point to.
		/// </summary>
		[SerializeField, JsonProperty] public List<ScoutMissionData> _ScoutMissions = new List<ScoutMissionData>();

		/// <summary>
		/// Filled once in Initialize_OngoingMissions and indexed by slot; it can hold more slots
		/// than the current level uses.
		/// </summary>
		readonly List<OngoingMission> _OngoingMissions = new List<OngoingMission>();

		#endregion

		#region Events //------------------------------------------------------------------------

		/// <summary>
		/// Each of these three events receives the slot index.
		/// </summary>
		public Action<int> _OnScoutMissionStarted;
		public Action<int> _OnScoutMissionFinished;
		public Action<int> _OnScoutMissionCleared;
		// ( available scouts, all scouts )
		public Action<int, int> _OnScoutCountsChanged;

		#endregion

		#region Getters/Setters //----------------------------------------------------------

		public override string GameDataTypeID { get { return "ScrapyardBuilding"; } }

		public override string BuildingName { get { return Localisation.Get().GetString( "SCRAPYARD_BUILDING_NAME" ); } }

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		/// <summary>
		/// Setting the maximum level resizes the level list.
		/// </summary>
		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }

		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Levels start at 1; level 0, or a level above the list's count, throws.
			return _BuildingLevelData[ level - 1 ];
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}

		public int AllScoutsCount
		{
			// There are no scouts until the building is built, whatever the level data says.
			get { return IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel )._ScoutsCount : 0; }
		}

		public int AvailableScoutsCount
		{
			// Counts every busy slot in the whole list, including finished but uncollected
			// missions and slots above the current level's count. Mathf.Max keeps the result at 0
			// or more. Example: 3 scouts with 1 busy slot gives 2.
			get { return Mathf.Max( 0, AllScoutsCount - _OngoingMissions.FindAll( m => m._MissionIndex != _NoMission ).Count ); }
		}

		/// <summary>
		/// Every scout is out, so nothing more is gathered until rewards are collected.
		/// </summary>
		public bool IsGeneratingResourcesCompleted()
		{
			return AvailableScoutsCount == 0;
		}

		#endregion

		#region Initialization //----------------------------------------------------------

		public override void Initialize()
		{
			// Slots are loaded first, so if base initialization leads to OnBuildingLevelChanged,
			// the scout counts it reports include the saved missions.
			Initialize_OngoingMissions();
			base.Initialize();
		}

		protected override void OnBuildingLevelChanged()
		{
			base.OnBuildingLevelChanged();

			// Scout counts depend on the level, so listeners get new counts after a level change.
			OnScoutCountsChanged();
		}

		private void Initialize_OngoingMissions()
		{
			_OngoingMissions.Clear();

			int maxScouts = 0;
			// Slots are made for the largest scout count over all levels, not just the current
			// one. Saved missions in every slot are therefore loaded, and the list never has to
			// grow on upgrade. Example: levels with 1, 2 and 4 scouts give 4 slots.
			for( int level = 1; level <= MaxBuildingLevel; ++level )
			{
				maxScouts = Mathf.Max( maxScouts, GetBuildingLevelData( level )._ScoutsCount );
			}

			for( int slotIndex = 0; slotIndex < maxScouts; ++slotIndex )
			{
				var mission = new OngoingMission();
				// A fresh copy for each iteration, so each timer callback reports its own slot
				// rather than the loop's final value.
				int index = slotIndex;

				// A missing key reads as a free slot; a missing rewards string reads as not yet
				// revealed.
				mission._MissionIndex = GameSaveController.Get().GetInt( _MissionIndexSaveKeyBase.Format_( index ), _NoMission );
				mission._RevealedRewards = ParseRewards( GameSaveController.Get().GetString( _MissionRewardsSaveKeyBase.Format_( index ), string.Empty ) );
				mission._Timer.Load( GameSaveController.Get(), _MissionTimerSaveKeyBase.Format_( index ) );
				mission._Timer._OnReachZero += timer => OnMissionTimerReachZero( index );

				_OngoingMissions.Add( mission );
			}
		}

		#endregion

		#region Ongoing missions //----------------------------------------------------------

		public int GetOngoingScoutMissionSlotCount()
		{
			// The slots usable now: the level's scout count, capped at the number of slots that
			// exist.
			return Mathf.Min( AllScoutsCount, _OngoingMissions.Count );
		}

		public bool IsOngoingScoutMissionOnSlot( int ongoingMissionSlotIndex )
		{
			// Any slot in the list counts, even above the current level's scout count; indices out
			// of range give false.
			return ongoingMissionSlotIndex >= 0 && ongoingMissionSlotIndex < _OngoingMissions.Count
				&& _OngoingMissions[ ongoingMissionSlotIndex ]._MissionIndex != _NoMission;
		}

		/// <summary>
		/// Null for an empty slot.
		/// </summary>
		public ScoutMissionData GetOngoingScoutMissionData( int ongoingMissionSlotIndex )
		{
			// The slot's stored index selects the mission from _ScoutMissions.
			return IsOngoingScoutMissionOnSlot( ongoingMissionSlotIndex ) ? _ScoutMissions[ _OngoingMissions[ ongoingMissionSlotIndex ]._MissionIndex ] : null;
		}

		/// <summary>
		/// Null for an empty slot.
		/// </summary>
		public IRemainingTime GetOngoingScoutMissionTimer( int ongoingMissionSlotIndex )
		{
			return IsOngoingScoutMissionOnSlot( ongoingMissionSlotIndex ) ? _OngoingMissions[ ongoingMissionSlotIndex ]._Timer : null;
		}

		/// <summary>
		/// The mission has run its time and waits for its rewards to be collected.
		/// </summary>
		public bool CanCollectRewardsFromMission( int ongoingMissionSlotIndex )
		{
			// A mission is finished when its slot is busy and its timer no longer runs;
			// OnMissionTimerReachZero stops the timer at zero.
			return IsOngoingScoutMissionOnSlot( ongoingMissionSlotIndex ) && _OngoingMissions[ ongoingMissionSlotIndex ]._Timer.IsRunning == false;
		}

		public bool AreOngoingMissionRewardsRevealed( int ongoingMissionSlotIndex )
		{
			return IsOngoingScoutMissionOnSlot( ongoingMissionSlotIndex ) && _OngoingMissions[ ongoingMissionSlotIndex ]._RevealedRewards != null;
		}

		/// <summary>
		/// The rewards of a finished mission, the random ones turned into a real reward type; they
		/// are drawn (and saved) on the first call. Before the mission finishes, its own reward
		/// types.
		/// </summary>
		public ScoutMissionRewardType[] GetOngoingMissionRevealedRewardTypes( int ongoingMissionSlotIndex )
		{
			// Until the mission can be collected, the data's own types are returned, Random
			// included, and nothing is drawn or saved.
			if( CanCollectRewardsFromMission( ongoingMissionSlotIndex ) == false )
			{
				ScoutMissionData missionData = GetOngoingScoutMissionData( ongoingMissionSlotIndex );
				return missionData != null ? missionData.GetRewards() : new ScoutMissionRewardType[0];
			}

			OngoingMission mission = _OngoingMissions[ ongoingMissionSlotIndex ];
			if( mission._RevealedRewards == null )
			{
				ScoutMissionRewardType[] rewards = _ScoutMissions[ mission._MissionIndex ].GetRewards();
				mission._RevealedRewards = new ScoutMissionRewardType[ rewards.Length ];
				for( int i = 0; i < rewards.Length; ++i )
				{
					// Random.Range with int bounds excludes the upper one, so adding 1 lets Coins,
					// Scrap and Diamonds be drawn with equal chance. This depends on those three
					// being consecutive in the enum.
					mission._RevealedRewards[ i ] = rewards[ i ] == ScoutMissionRewardType.Random
						? (ScoutMissionRewardType)UnityEngine.Random.Range( (int)ScoutMissionRewardType.Coins, (int)ScoutMissionRewardType.Diamonds + 1 )
						: rewards[ i ];
				}

				// Saved at once, so the draw survives a restart and later calls return the same
				// rewards.
				SaveOngoingMission( ongoingMissionSlotIndex );
			}

			return mission._RevealedRewards;
		}

		public int CalcScoutMissionRewardValue( ScoutMissionRewardType rewardType, ScoutMissionData missionData )
		{
			int value = 0;
			switch( rewardType )
			{
				case ScoutMissionRewardType.Coins:
					value = missionData._CoinsReward;
					break;
				case ScoutMissionRewardType.Scrap:
					value = missionData._ScrapReward;
					break;
				case ScoutMissionRewardType.Diamonds:
					value = missionData._DiamondsReward;
					break;
			}

			// The current level's multiplier applies at the moment of calculation, not the level
			// when the mission started. Example: 50 coins at 1.5 gives 75, and 25 at 0.5 gives
			// 12.5, which Mathf.RoundToInt rounds to 12.
			float multiplier = IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel )._RewardMultiplier : 1f;
			return Mathf.RoundToInt( value * multiplier );
		}

		public int CalcScoutMissionRewardValueForOngoingMission( ScoutMissionRewardType rewardType, int ongoingMissionSlotIndex )
		{
			ScoutMissionData missionData = GetOngoingScoutMissionData( ongoingMissionSlotIndex );
			return missionData != null ? CalcScoutMissionRewardValue( rewardType, missionData ) : 0;
		}

		#endregion

		#region Start & collect //----------------------------------------------------------

		public bool CanStartScoutMission( int missionIndex )
		{
			// The index must name a mission, and a free slot must exist among the slots the
			// current level allows.
			return IsBuildingBuilt && missionIndex >= 0 && missionIndex < _ScoutMissions.Count && FindFreeSlot() != _NoMission;
		}

		/// <summary>
		/// Sends a free scout on the mission; false when the scrapyard is not built or no scout is
		/// free.
		/// </summary>
		public bool StartScoutMission( int missionIndex )
		{
			if( CanStartScoutMission( missionIndex ) == false )
			{
				return false;
			}

			// The lowest free slot is used.
			int slotIndex = FindFreeSlot();
			OngoingMission mission = _OngoingMissions[ slotIndex ];
			mission._MissionIndex = missionIndex;
			// Clears any draw left in the slot, so rewards are drawn fresh for this mission.
			mission._RevealedRewards = null;
			mission._Timer.StartTimer( _ScoutMissions[ missionIndex ]._MissionDurationSecs );
			// The slot is saved before listeners are told.
			SaveOngoingMission( slotIndex );

			if( _OnScoutMissionStarted != null )
			{
				_OnScoutMissionStarted( slotIndex );
			}
			OnScoutCountsChanged();

			return true;
		}

		/// <summary>
		/// Adds the finished mission's rewards to the player and frees its scout; false while the
		/// mission still runs.
		/// </summary>
		public bool CollectRewardsFromMission( int ongoingMissionSlotIndex )
		{
			if( CanCollectRewardsFromMission( ongoingMissionSlotIndex ) == false )
			{
				return false;
			}

			PlayerDataHandler playerData = GameData.Get().PlayerDataHandler;
			// If the rewards were never shown, they are drawn here, so a collect without any
			// display still resolves Random once.
			foreach( ScoutMissionRewardType rewardType in GetOngoingMissionRevealedRewardTypes( ongoingMissionSlotIndex ) )
			{
				// Amounts come from the mission's fields times the current level's multiplier;
				// None gives 0 and matches no case below.
				int value = CalcScoutMissionRewardValueForOngoingMission( rewardType, ongoingMissionSlotIndex );
				switch( rewardType )
				{
					case ScoutMissionRewardType.Coins:
						playerData.AddCoins( value );
						break;
					case ScoutMissionRewardType.Scrap:
						playerData.AddResources( value );
						break;
					case ScoutMissionRewardType.Diamonds:
						playerData.AddHardCurrency( value );
						break;
				}
			}

			// The slot's timer stays stopped while the slot is free; StartScoutMission restarts
			// it.
			OngoingMission mission = _OngoingMissions[ ongoingMissionSlotIndex ];
			mission._MissionIndex = _NoMission;
			mission._RevealedRewards = null;
			SaveOngoingMission( ongoingMissionSlotIndex );

			if( _OnScoutMissionCleared != null )
			{
				_OnScoutMissionCleared( ongoingMissionSlotIndex );
			}
			OnScoutCountsChanged();

			return true;
		}

		private int FindFreeSlot()
		{
			// Only slots below the current level's scout count are searched, so extra slots kept
			// for higher levels are never filled.
			for( int slotIndex = 0; slotIndex < GetOngoingScoutMissionSlotCount(); ++slotIndex )
			{
				if( _OngoingMissions[ slotIndex ]._MissionIndex == _NoMission )
				{
					return slotIndex;
				}
			}

			return _NoMission;
		}

		private void OnMissionTimerReachZero( int ongoingMissionSlotIndex )
		{
			OngoingMission mission = _OngoingMissions[ ongoingMissionSlotIndex ];
			// Acts only when a mission is on the slot and the timer's CanFinishTimedOperation
			// holds.
			if( mission._Timer.CanFinishTimedOperation && mission._MissionIndex != _NoMission )
			{
				// Stopping the timer is what makes CanCollectRewardsFromMission true for this
				// slot.
				mission._Timer.StopTimer();
				SaveOngoingMission( ongoingMissionSlotIndex );

				if( _OnScoutMissionFinished != null )
				{
					_OnScoutMissionFinished( ongoingMissionSlotIndex );
				}
			}
		}

		private void OnScoutCountsChanged()
		{
			if( _OnScoutCountsChanged != null )
			{
				_OnScoutCountsChanged( AvailableScoutsCount, AllScoutsCount );
			}
		}

		private void SaveOngoingMission( int slotIndex )
		{
			OngoingMission mission = _OngoingMissions[ slotIndex ];
			GameSaveController.Get().SetInt( _MissionIndexSaveKeyBase.Format_( slotIndex ), mission._MissionIndex );
			GameSaveController.Get().SetString( _MissionRewardsSaveKeyBase.Format_( slotIndex ), FormatRewards( mission._RevealedRewards ) );
			mission._Timer.Save( GameSaveController.Get(), _MissionTimerSaveKeyBase.Format_( slotIndex ) );
		}

		private static string FormatRewards( ScoutMissionRewardType[] rewards )
		{
			// Stores the enum numbers joined by commas: Coins and Diamonds give "1,3". Null gives
			// an empty string, which ParseRewards reads back as null.
			return rewards == null ? string.Empty : string.Join( ",", Array.ConvertAll( rewards, r => ( (int)r ).ToString() ) );
		}

		private static ScoutMissionRewardType[] ParseRewards( string saved )
		{
			// An empty string reads back as null, meaning not revealed; int.Parse throws on a
			// piece that is not a number.
			return string.IsNullOrEmpty( saved ) ? null : Array.ConvertAll( saved.Split( ',' ), s => (ScoutMissionRewardType)int.Parse( s ) );
		}

		#endregion
	}
}
