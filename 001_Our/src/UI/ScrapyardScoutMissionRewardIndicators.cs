using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;
using Our;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	// This custom script serves to keep track and set the different types of rewards on an existing scout mission.
	public class ScrapyardScoutMissionRewardIndicators : MonoBehaviour
	{
		#region -------------------Public interface--------------------

		// The ID of the transform that will act as a parent for the spawned prefabs. Usually this component is added 3 times on 3 indcators.
		[RequiredComponentID(typeof(Transform), isRequired = true)]
		[SerializeField]
		protected string _RewardIndicatorsParentComponentID = "mission_reward_indicators_parent";

		// A reference to the default Reward Prefab.
		[SerializeField]
		ScrapyardScoutMissionRewardIndicator _RewardIndicatorPrefab;

		// A reference to a specialized Reward Prefab that implements animation on finishing a mission. If this field is left 
		// empty, the standard reward indicator prefab will be used instead.
		[SerializeField]
		[Tooltip("Specialized reward indicator for random rewards allowing an animation when mission is finished. If this field is left unassigned, standard reward indicator will be used.")]
		ScrapyardScoutMissionRandomRewardIndicator _RandomRewardIndicatorPrefab;

		[HideInInspector]
		[SerializeField]
		List<ScrapyardScoutMissionRewardIndicator> _RewardIndicators = new List<ScrapyardScoutMissionRewardIndicator>();
		[HideInInspector]
		[SerializeField]
		List<ScrapyardScoutMissionRandomRewardIndicator> _RandomRewardIndicators = new List<ScrapyardScoutMissionRandomRewardIndicator>();

		// Whether the mission is allowed to revle rewards if they are still hidden. If this flag isn't set to true, a direct display of rewards
		// will be performed when data is fetched for the specific mission's rewards.
		[SerializeField]
		bool _CanRevealRewards = false;

		#endregion


		////// PRIVATE ///////

		#region -------------------Private Fields---------------------

		const string TAG = "ScrapyardScoutMissionRewardIndicators: ";

		NewRequiredComponentsWithID _NewComponentsWithID;

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get 
			{
				if( _NewComponentsWithID == null )
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		Transform _RewardIndicatorsParent;

		void UpdateComponentsWithID()
		{
			_RewardIndicatorsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_RewardIndicatorsParentComponentID);
		}

		ScrapyardMissionRewardIconsConfig _RewardIconsConfig;

		ScrapyardMissionRewardIconsConfig RewardIconsConfig 
		{ 
			get 
			{
				if(_RewardIconsConfig == null)
				{
					_RewardIconsConfig = gameObject.GetComponentInParent<ScrapyardMissionRewardIconsConfig>();
				}

				return _RewardIconsConfig;
			}
		}

		ScrapyardBuildingDataHandler ScrapyardBuildingDataHandler
		{ get { return GameData.Get().ScrapyardDataHandler; } }

		#endregion


		#region -------------------MonoBehaviour overrides---------------------

		protected void Awake()
		{
			UpdateComponentsWithID();
		}

		#endregion
		
		/// <summary>
		/// Editor helper that shows one indicator for every reward type with an icon; outside play
		/// mode Awake has not run, so components are resolved here.
		/// </summary>
		[ContextMenu("Update Reward Indicators")]
		void UpdateRewardIndicators()
		{
			if(!Application.isPlaying)
			{
				UpdateComponentsWithID();
			}

			if(RewardIconsConfig != null && _RewardIndicatorsParent != null && _RewardIndicatorPrefab != null)
			{
				// Update all existing indicators if reward value is received.
				ResetRewardIndicators();

				int rewardIndicatorIndex = 0;
				// The index only advances for types that got an indicator, so sibling order stays
				// packed with no gaps for skipped types.
				foreach (ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType in Enum.GetValues(typeof(ScrapyardBuildingDataHandler.ScoutMissionRewardType)))
				{
					if(GetRewardIndicator(rewardIndicatorIndex, rewardType == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random, rewardType) != null)
					{
						// Index change only if indicator isn't 'null'.
						rewardIndicatorIndex++;
					}
				}
			}
		}


		public delegate void OnFinishedRevealingRandomIndicatorsDelegate();

		public OnFinishedRevealingRandomIndicatorsDelegate _OnFinishedRevealingRandomIndicators;

		/// <summary>
		/// Disables all indicators, then lays out one per reward. Once rewards are collectable, the
		/// revealed types take the place of the mission's own types at the same position.
		/// </summary>
		public void DisplayRewards(ScrapyardScoutMissionDataGui.MissionData missionData)
		{
			var scoutMissionData = missionData._MissionData;

			ResetRewardIndicators();
			var rewardTypes = scoutMissionData.GetRewards();

			ScrapyardBuildingDataHandler.ScoutMissionRewardType[] revealedRewardTypes = null;

			int rewardIndicatorIndex = 0;

			bool isValidMission = missionData._OngoingMissionIndex.IsValidIndex();
			bool isRewardFromMissionAvailable = isValidMission && ScrapyardBuildingDataHandler.CanCollectRewardsFromMission(missionData._OngoingMissionIndex);
			bool areOngoingMissionRewardsRevealed = isValidMission && ScrapyardBuildingDataHandler.AreOngoingMissionRewardsRevealed(missionData._OngoingMissionIndex);
			bool isRevealingRewards = false;

			if(isRewardFromMissionAvailable)
			{
				// Revealed rewards are always shown; unrevealed ones are revealed here only when
				// _CanRevealRewards is set.
				if(areOngoingMissionRewardsRevealed || (!areOngoingMissionRewardsRevealed && _CanRevealRewards))
				{
					isRevealingRewards = !areOngoingMissionRewardsRevealed;
					revealedRewardTypes = ScrapyardBuildingDataHandler.GetOngoingMissionRevealedRewardTypes(missionData._OngoingMissionIndex);
				}
			}

			for(int rewardTypeIndex = 0; rewardTypeIndex < rewardTypes.Length; rewardTypeIndex++)
			{
				var rewardType = rewardTypes[rewardTypeIndex];
				// Decided from the mission's original type before it is replaced by the revealed
				// type, so a random slot keeps the random indicator while revealing or while still
				// hidden.
				bool useRandomIndicator = rewardType == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random && (isRevealingRewards || (!areOngoingMissionRewardsRevealed));

				if(revealedRewardTypes != null)
				{
					// Assumes the revealed array is at least as long as the mission's reward
					// array.
					rewardType = revealedRewardTypes[rewardTypeIndex];
				}

				var rewardIndicator = GetRewardIndicator(rewardIndicatorIndex, useRandomIndicator, rewardType);

				if(rewardIndicator != null)
				{
					rewardIndicatorIndex++;

					// Set value ONLY if we reached this far in the function and the indicator is valid.
					string rewardValueText;

					if(rewardType == ScrapyardBuildingDataHandler.ScoutMissionRewardType.Random)
					{
						// Random rewards display no value.
						rewardValueText = string.Empty;
					}
					else
					{
						int rewardValue;

						if(missionData._OngoingMissionIndex.IsValidIndex())
						{
							rewardValue = ScrapyardBuildingDataHandler.CalcScoutMissionRewardValueForOngoingMission(
								rewardType,
								missionData._OngoingMissionIndex);
						}
						else
						{
							rewardValue = ScrapyardBuildingDataHandler.CalcScoutMissionRewardValue(rewardType, scoutMissionData);
						}
						
						rewardValueText = rewardValue.ToString();
					}

					rewardIndicator.SetValue(rewardValueText);

					// Play the reveal animation on the random indicator.
					if(useRandomIndicator)
					{
						// The cast only holds when the random prefab exists; without it a plain
						// indicator was handed out instead.
						if(isRevealingRewards && _RandomRewardIndicatorPrefab != null)
						{
							var randomRewardIndicator = (ScrapyardScoutMissionRandomRewardIndicator) rewardIndicator;

							randomRewardIndicator.Reveal();
						}
					}
				}
			}
		}

		public struct RewardValueInfo
		{
			public Transform _Indicator;
			public ScrapyardBuildingDataHandler.ScoutMissionRewardType _Type;
			public int _Value;
		}

		/// <summary>
		/// Values are computed and clamped now, so the returned action animates the amounts as they
		/// were before collection changes player data.
		/// </summary>
		public Action PrepareActionToAnimateCollectingRewards(ScrapyardScoutMissionDataGui.MissionData missionData)
		{
			var rewardValues = new List<RewardValueInfo>();
			var rewardTypes = ScrapyardBuildingDataHandler.GetOngoingMissionRevealedRewardTypes(missionData._OngoingMissionIndex);

			int rewardIndicatorChildIndex = 0;
			for(int rewardTypeIndex = 0; rewardTypeIndex < rewardTypes.Length; rewardTypeIndex++)
			{
				var rewardType = rewardTypes[rewardTypeIndex];

				if(rewardType != ScrapyardBuildingDataHandler.ScoutMissionRewardType.None)
				{
					// Child order matches the packed order from DisplayRewards, which skips None.
					// A type that got no indicator for lack of an icon would shift this mapping.
					var rewardIndicator = _RewardIndicatorsParent.GetChild(rewardIndicatorChildIndex++).GetComponent<ScrapyardScoutMissionRewardIndicator>();

					var rewardValueInfo = new RewardValueInfo
					{
						_Indicator = rewardIndicator.ImageTransform,
						_Type = rewardType,
						_Value = ScrapyardBuildingDataHandler.CalcScoutMissionRewardValueForOngoingMission(
							rewardType, 
							missionData._OngoingMissionIndex)
					};
					
					switch(rewardType)
					{
						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins:
							// Clamped to what the wallet can still take, so the animation never
							// shows more than is added.
							rewardValueInfo._Value = GameData.Get().PlayerDataHandler.ClampCoinsToAdd(rewardValueInfo._Value);
							break;

						case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap:
							rewardValueInfo._Value = GameData.Get().PlayerDataHandler.ClampScrapsToAdd(rewardValueInfo._Value);
							break;
					}

					rewardValues.Add(rewardValueInfo);
				}
			}

			return delegate { AnimateCollectingRewards(rewardValues); };
		}

		public bool IsRevealingRandomIndicator()
		{
			return _RandomRewardIndicators.Find(i => i.gameObject.activeSelf && i.IsRevealing) != null;
		}

		void AnimateCollectingRewards(List<RewardValueInfo> valuesList)
		{
			for(int i = 0; i < valuesList.Count; i++)
			{
				int value = valuesList[i]._Value;
				// Rewards clamped to zero or less are skipped and no flight is animated for them.
				if(value <= 0)
				{
					continue;
				}
				Transform source = valuesList[i]._Indicator;
				switch(valuesList[i]._Type)
				{
					case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Coins:
						GainedCurrencyAnimScreen.Get().AnimateSoftCurrency(SoftCurrencyType.Coins, value, source);
						break;
					case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Diamonds:
						GainedCurrencyAnimScreen.Get().AnimateHardCurrency(value, source);
						break;
					case ScrapyardBuildingDataHandler.ScoutMissionRewardType.Scrap:
						GainedCurrencyAnimScreen.Get().AnimateSoftCurrency(SoftCurrencyType.Resources, value, source);
						break;
				}
			}
			ResetRewardIndicators();
		}

		void ResetRewardIndicators()
		{
			// Remove any potentially destroyed indicators.
			_RewardIndicators.RemoveAll(i => i == null);
			_RandomRewardIndicators.RemoveAll(i => i == null);

			// Indicators are pooled, not destroyed; disabling marks them free for
			// GetRewardIndicator.
			_RewardIndicators.ForEach(i => i.Disable());
			_RandomRewardIndicators.ForEach(i => i.Disable());
		}

		/// <summary>
		/// Returns null for None or for a type with no icon; callers must not advance the index in
		/// that case.
		/// </summary>
		ScrapyardScoutMissionRewardIndicator GetRewardIndicator(int index, bool useRandomIndicator, ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType)
		{
			ScrapyardScoutMissionRewardIndicator rewardIndicator = null;

			if(rewardType != ScrapyardBuildingDataHandler.ScoutMissionRewardType.None)
			{
				var rewardIcon = RewardIconsConfig.GetIcon(rewardType);

				if(rewardIcon != null)
				{
					bool useSpecializedRandomIndicatorPrefab = useRandomIndicator && _RandomRewardIndicatorPrefab != null;

					if(useSpecializedRandomIndicatorPrefab)
					{
						// If specialzied indicator prefab is found, consult the pool of indicators for such randoms.
						var pooledRandomRewardIndicator = _RandomRewardIndicators.Find(i => !i.IsEnabled);

						if(pooledRandomRewardIndicator != null)
						{
							// Pooled indicators may come from serialized data without the callback attached.
							pooledRandomRewardIndicator._OnFinishedRevealing -= OnRandomRewardFinishedRevealing;
							pooledRandomRewardIndicator._OnFinishedRevealing += OnRandomRewardFinishedRevealing;
						}

						rewardIndicator = pooledRandomRewardIndicator;

						if(rewardIndicator == null)
						{
							var rewardIndicatorObj = OurPrefabUtils.Instatiate(_RandomRewardIndicatorPrefab.gameObject) as GameObject;
							var newRandomRewardIndicator = rewardIndicatorObj.GetComponent<ScrapyardScoutMissionRandomRewardIndicator>();
							
							// Attach callback to the newly instantiated random reward indicator.
							newRandomRewardIndicator._OnFinishedRevealing += OnRandomRewardFinishedRevealing;
						
							_RandomRewardIndicators.Add(newRandomRewardIndicator);

							rewardIndicator = newRandomRewardIndicator;
						}
					}
					else
					{
						// If specialzied indicator prefab isn't found, consult the pool of indicators for regular indicators.
						rewardIndicator = _RewardIndicators.Find(i => !i.IsEnabled);
					}

					// Also reached when the random pool is not used and no free regular indicator
					// exists.
					if(rewardIndicator == null)
					{
						// Construct a new normal reward indicator only if "specialized" indicator is not found.
						var rewardIndicatorObj = OurPrefabUtils.Instatiate(_RewardIndicatorPrefab.gameObject) as GameObject;
						rewardIndicator = rewardIndicatorObj.GetComponent<ScrapyardScoutMissionRewardIndicator>();

						_RewardIndicators.Add(rewardIndicator);
					}

					// Set parent.
					rewardIndicator.transform.SetParent(_RewardIndicatorsParent, false);

					// Set index.
					rewardIndicator.transform.SetSiblingIndex(index);

					// Set icon.
					rewardIndicator.SetIcon(rewardIcon);
				}
			}

			return rewardIndicator;
		}

		/// <summary>
		/// Fires only when the last active random indicator has finished, not once per indicator.
		/// </summary>
		void OnRandomRewardFinishedRevealing()
		{
			if(!IsRevealingRandomIndicator() && _OnFinishedRevealingRandomIndicators != null)
			{
				_OnFinishedRevealingRandomIndicators();
			}
		}
    }
}
