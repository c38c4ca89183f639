/*
 * Singleton MonoBehaviour that fronts the daily quest system. It owns one data handler, forwards
 * claim and double-reward calls to it, and caches summary flags and an available-reward count
 * derived from the handler's data. The first instance's Awake sets up notifications and installs a
 * server-backed handler, and OnDestroy removes it. Whenever the handler raises its update event,
 * UpdateData recomputes the cached state, asks the notification handler to re-check, then fires
 * _OnDailyQuestsUpdate for listeners.
 */
using UnityEngine;
using Our.UI;
using System;

namespace Our
{
	public class DailyQuests : MonoBehaviour
	{
		private const string TAG = "DailyQuests: ";

		private static DailyQuests _Instance;

		[SerializeField]
		private Sprite _DoubleFinalRewardPopupSprite;

		
		public bool FinishedAllQuests { get; private set; }

		public bool ClaimedAllQuestRewards { get; private set; }

		/// <summary>
		/// True when any claimed-final-reward bit is set, so claiming either final reward is
		/// enough.
		/// </summary>
		public bool ClaimedAtLeastOneFinalReward { get { return _ClaimedFinalRewardsMask != 0; } }
		public bool ClaimedAllFinalRewards { get; private set; }

		public bool DoubleFinalRewardEnabled { get; private set; }


		/// <summary> Any rewards (quest, final first or final second) that can be claimed. </summary>
		public int AvailableRewardsCount { get; private set; }


		[SerializeField]
		private DailyQuestsNotificationHandler _NotificationHandler = new DailyQuestsNotificationHandler();


		private DailyQuestsDataHandlerBase _DataHandler;

		public Action _OnDailyQuestsUpdate;

		/// <summary>
		/// One bit per final reward, at the position given by FinalRewardIndex; UpdateData
		/// refreshes it from the handler's data.
		/// </summary>
		private short _ClaimedFinalRewardsMask;

		public static DailyQuests Get()
		{
			return _Instance;
		}

		/// <summary>
		/// The old handler is unsubscribed and deinitialized before the new one is subscribed,
		/// initialized and read, so its events stop reaching UpdateData. Passing the current
		/// handler does nothing. Passing null leaves the cached state as it was, because UpdateData
		/// runs only when a non-null handler is set.
		/// </summary>
		public void SetDataHandler(DailyQuestsDataHandlerBase dataHandler)
		{
			if (_DataHandler != dataHandler)
			{
				if (_DataHandler != null)
				{
					_DataHandler._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;
					_DataHandler.Deinitialize();
				}

				_DataHandler = dataHandler;

				if (_DataHandler != null)
				{
					_DataHandler._OnDailyQuestsUpdate += OnDailyQuestsUpdate;
					_DataHandler.Initialize();
					UpdateData();
				}
			}
		}

		public bool IsDailyQuestDataAvailable()
		{
			return GetDailyQuestsData() != null;
		}

		public UserDailyQuestsData GetDailyQuestsData()
		{
			return _DataHandler != null ? _DataHandler.DailyQuestsData : null;
		}

		public bool IsUsingDataHandler(DailyQuestsDataHandlerBase dataHandler)
		{
			return dataHandler == _DataHandler;
		}

		/// <summary>
		/// Throws if no handler is set; returns what the handler credited, which is zero when the
		/// quest cannot be claimed.
		/// </summary>
		public SoftCurrency ClaimQuestReward(int questID)
		{
			return _DataHandler.ClaimQuestReward(questID);
		}

		public int ClaimFinalReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			return _DataHandler.ClaimFinalReward(finalRewardIndex);
		}

		/// <summary>
		/// Reads the cached mask, not the handler's data; for example an index of 1 tests the bit
		/// with value 2.
		/// </summary>
		public bool ClaimedFinalReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			return (_ClaimedFinalRewardsMask & (1 << (int)finalRewardIndex)) != 0;
		}

		public bool CanEnableDoubleFinalReward()
		{
			return DoubleFinalRewardEnabled == false;
		}

		/// <summary>
		/// Only when the double reward is still off: plays an ad and enables the reward from the ad
		/// callback, or shows the no-ads warning; both use the same popup sprite.
		/// </summary>
		public void EnableDoubleFinalReward()
		{
			if (CanEnableDoubleFinalReward())
			{
				if (AdsPlayer.Get().IsAdAvailable())
				{
					AdsPlayer.Get().OpenAd(ExecuteEnableDoubleFinalReward, _DoubleFinalRewardPopupSprite);
				}
				else
				{
					AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_DoubleFinalRewardPopupSprite);
				}
			}
		}

		#region Monobehaviour functions

		/// <summary>
		/// A second instance logs an error and skips Initialize, so only the first instance
		/// installs a handler and notification hooks; the duplicate GameObject is not destroyed.
		/// </summary>
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			Initialize();
		}

		protected void OnDestroy()
		{
			Deinitialize();
		}

		#endregion

		/// <summary>
		/// Notifications are set up first because SetDataHandler runs UpdateData, which calls
		/// UpdateNotifications and may start the notification timer, whose callback must already be
		/// wired.
		/// </summary>
		private void Initialize()
		{
			_NotificationHandler.Initialize();

			// We could enable/disable data handlers when play just becomes allowed/restricted
			// instead of setting the handler here, but this way the behaviour patches changes to restricted/allowed
			// status after app startup and some of its possible implementation side-effects
			SetDataHandler(new DailyQuestsServerDataHander());
		}

		private void Deinitialize()
		{
			_NotificationHandler.Deinitialize();

			SetDataHandler(null);
		}

		private void ExecuteEnableDoubleFinalReward()
		{
			_DataHandler.EnableDoubleFinalReward();
		}

		/// <summary>
		/// With no handler or no data, everything counts as finished and claimed, so
		/// AvailableRewardsCount ends at zero and ClaimedAllFinalRewards is true.
		/// </summary>
		private void UpdateData()
		{
			if (_DataHandler == null || _DataHandler.DailyQuestsData == null)
			{
				FinishedAllQuests = true;
				ClaimedAllQuestRewards = true;
				_ClaimedFinalRewardsMask = UserDailyQuestsData._AllFinalRewardsMask;
				DoubleFinalRewardEnabled = false;
			}
			else
			{
				UserDailyQuestsData dailyQuestsData = _DataHandler.DailyQuestsData;
				FinishedAllQuests = dailyQuestsData.FinishedAllQuests();
				ClaimedAllQuestRewards = dailyQuestsData.ClaimedAllQuestRewards();
				// Masking with both final rewards' bits drops any bits beyond them.
				_ClaimedFinalRewardsMask = (short)(dailyQuestsData._ClaimedFinalRewardsMask & UserDailyQuestsData._AllFinalRewardsMask);
				DoubleFinalRewardEnabled = dailyQuestsData._IsDoubleFinalRewardEnabled;
			}
			
			// This branch runs only when data exists, because the no-data case sets
			// ClaimedAllQuestRewards to true. Final rewards are not counted while quest rewards
			// remain.
			if (ClaimedAllQuestRewards == false)
			{
				AvailableRewardsCount = _DataHandler.DailyQuestsData.CalculateAvialableQuestRewards();
				ClaimedAllFinalRewards = false;
			}
			else
			{
				// Example: all quest rewards claimed, first final reward unclaimed, double reward
				// enabled and second final reward unclaimed gives 2. With the double reward off,
				// the second final reward is never counted.
				AvailableRewardsCount = 0;

				if (ClaimedFinalReward(UserDailyQuestsData.FinalRewardIndex.First) == false)
				{
					++AvailableRewardsCount;
				}

				if (DoubleFinalRewardEnabled == true &&
					ClaimedFinalReward(UserDailyQuestsData.FinalRewardIndex.Second) == false)
				{
					++AvailableRewardsCount;
				}

				ClaimedAllFinalRewards = AvailableRewardsCount == 0;
			}
			
			// Notifications are refreshed before listeners are told, and both see the newly cached
			// values.
			_NotificationHandler.UpdateNotifications();

			if (_OnDailyQuestsUpdate != null)
			{
				_OnDailyQuestsUpdate();
			}
		}

		private void OnDailyQuestsUpdate(UserDailyQuestsData dailyQuestsData)
		{
			UpdateData();
		}
	}
}
