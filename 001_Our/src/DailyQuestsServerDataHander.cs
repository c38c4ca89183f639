/*
 * Daily quest data handler fed by server messages. It holds the latest UserDailyQuestsData
 * delivered after authentication or with event responses, and it reports claims and double-reward
 * activation through GameplayEventLogger. It also keeps one scheduled request that asks the server
 * for fresh quests once the current set expires, and every data update reschedules that request.
 */
using UnityEngine;

namespace Our
{
	public class DailyQuestsServerDataHander : DailyQuestsDataHandlerBase
	{
		private const string TAG = "DailyQuestsServerDataHander: ";


		/// <summary>
		/// Lower bound on the request delay, so an expired set is re-requested at this spacing
		/// rather than at once.
		/// </summary>
		private const float _MinDelayToSendServerUpdateRequest = 10.0f;


		public override UserDailyQuestsData DailyQuestsData { get { return _DailyQuestsData; } }

		private static DailyQuestsServerDataHander _Instance;

		private UserDailyQuestsData _DailyQuestsData = null;


		public static DailyQuestsServerDataHander Get()
		{
			return _Instance;
		}

		public static void UpdateScheduledUpdateRequest()
		{
			if (_Instance != null)
			{
				_Instance.ScheduleRequestServerUpdate();
			}
		}

		/// <summary>
		/// A second initialization logs an error but still takes over the static instance.
		/// </summary>
		public override void Initialize()
		{
			if (_Instance != null)
			{
				Debug.LogError(TAG + "Initializing a daily quests servr data handler while another is already initialized!");
			}

			_Instance = this;

			ScheduleRequestServerUpdate();
		}

		public override void Deinitialize()
		{
			if (_Instance != this)
			{
				Debug.LogError(TAG + "Deinitializing a daily quests servr data handler which is not current!");
			}

			_Instance = null;

			UnscheduleRequestServerUpdate();
		}

		/// <summary>
		/// After authentication, missing or empty data clears the stored set, which makes
		/// DailyQuests treat everything as finished and unschedules the request.
		/// </summary>
		public void OnPostAuthenticate(UserDailyQuestsData dailyQuestsData)
		{
			if (dailyQuestsData != null && dailyQuestsData._Quests.Length > 0)
			{
				_DailyQuestsData = dailyQuestsData;
			}
			else
			{
				// We don't actually know if there are any quests or not (the data is wiped out when the player opens the app for the first time since last reset time),
				// but for now we simplify it and take it as if there are no quests.
				_DailyQuestsData = null;
			}

			OnDailyQuestsUpdate();
		}

		/// <summary>
		/// Unlike after authentication, an empty response keeps the current data and raises no
		/// update.
		/// </summary>
		public void OnClientEventMessageResponse(UserDailyQuestsData dailyQuestsData)
		{
			if (dailyQuestsData != null && dailyQuestsData._Quests.Length > 0)
			{
				_DailyQuestsData = dailyQuestsData;

				OnDailyQuestsUpdate();
			}
			else
			{
				// Received response, but there are no quests -> do nothing, we should receive quests on next app open.
			}
		}


		protected override void ClaimQuestRewardImpl(int userQuestId, int questDescriptionId)
		{
			GameplayEventLogger.Get().SendClaimDailyQuestReward(userQuestId, questDescriptionId);
		}

		protected override void ClaimFinalRewardImpl(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			GameplayEventLogger.Get().SendClaimFinalQuestReward(finalRewardIndex);
		}

		protected override void EnableDoubleFinalRewardImpl()
		{
			GameplayEventLogger.Get().SendEnabledDailyQuestsDoubleFinalReward();
		}

		/// <summary>
		/// Every update, including claims from the base class, reschedules the server request from
		/// the current expire time.
		/// </summary>
		protected override void OnDailyQuestsUpdate()
		{
			base.OnDailyQuestsUpdate();

			ScheduleRequestServerUpdate();
		}


		/// <summary>
		/// Rescheduling right after sending keeps the requests going, every minimum delay once the
		/// set has expired, until new data moves the expire time.
		/// </summary>
		private void RequestServerUpdate()
		{
			GameplayEventLogger.Get().SendUpdateDailyQuests();

			ScheduleRequestServerUpdate();
		}

		private void ScheduleRequestServerUpdate()
		{
			if (_DailyQuestsData == null)
			{
				UnscheduleRequestServerUpdate();
			}
			else
			{
				double expireTimestamp = _DailyQuestsData._ExpireTimestamp;
				double currentTimestamp = GameDataTimer.GetServerTimestamp();

				// Example: an expiry 3600 after now gives a delay of 3600. An expiry already past
				// gives a negative difference, so the 10.0 floor applies.
				float delay = Mathf.Max(_MinDelayToSendServerUpdateRequest, (float)(expireTimestamp - currentTimestamp));

				ActionScheduler scheduler = ActionScheduler.Get();

				// Rescheduling an existing entry keeps one pending request instead of adding a
				// second.
				if (scheduler.ContainsAction(RequestServerUpdate) == true)
				{
					scheduler.RescheduleAction(RequestServerUpdate, delay);
				}
				else
				{
					scheduler.ScheduleAction(RequestServerUpdate, delay);
				}
			}
		}

		private void UnscheduleRequestServerUpdate()
		{
			ActionScheduler scheduler = ActionScheduler.Get();

			if (scheduler != null)
			{
				scheduler.RemoveAction(RequestServerUpdate);
			}
		}
	}
}
