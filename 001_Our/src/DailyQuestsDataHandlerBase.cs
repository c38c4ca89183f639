/*
 * Shared claim logic for daily quests over an abstract data source. Each public action changes the
 * in-memory UserDailyQuestsData, credits the player through PlayerDataHandler, calls a subclass
 * hook, then raises _OnDailyQuestsUpdate with the current data. Subclasses supply the data, the
 * lifecycle and the hooks that report each action.
 */
using UnityEngine;
using System;

namespace Our
{
	public abstract class DailyQuestsDataHandlerBase
	{
		private const string TAG = "DailyQuestsDataHandlerBase: ";


		public abstract UserDailyQuestsData DailyQuestsData { get; }

		public Action<UserDailyQuestsData> _OnDailyQuestsUpdate;


		/// <summary>
		/// Credits only a quest that is found by ID, finished and not yet claimed; otherwise the
		/// result is SoftCurrency._Zero. The hook and the update event run in every case, with
		/// questDescriptionID left at -1 when no quest matches. The returned amount is what
		/// AddSoftCurrency returns, not the raw quest reward.
		/// </summary>
		public SoftCurrency ClaimQuestReward(int questID)
		{
			SoftCurrency questReward = SoftCurrency._Zero;
			int questDescriptionID = -1; // Used only for statistics

			if (DailyQuestsData != null && DailyQuestsData._Quests != null)
			{
				int questIndex = DailyQuestsData._Quests.FindIndex(
					qd => qd._ID == questID);

				if (questIndex.IsValidIndex() == true)
				{
					UserDailyQuestsData.QuestData questData = DailyQuestsData._Quests[questIndex];

					questDescriptionID = questData._QuestDescriptionIndex;

					if (questData.IsFinishedUnclaimedReward() == true)
					{
						questReward = questData.GetReward();

						questData._ClaimedReward = true;
						questData._LastUpdateTimestamp = GameDataTimer.GetServerTimestamp();

						// The flag and timestamp were set on a local copy, and this write-back is
						// what stores them in the list if QuestData is a value type.
						DailyQuestsData._Quests[questIndex] = questData;

						questReward = GameData.Get().PlayerDataHandler.AddSoftCurrency(questReward);
					}
				}
			}

			ClaimQuestRewardImpl(questID, questDescriptionID);

			OnDailyQuestsUpdate();

			return questReward;
		}

		/// <summary>
		/// Pays _FinalRewardHC hard currency only when the data allows claiming this index, then
		/// sets bit 1 &lt;&lt; index in the claimed mask. The hook and the update event always run.
		/// </summary>
		public int ClaimFinalReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			int finalReward = 0;

			if (DailyQuestsData != null &&
				DailyQuestsData.CanClaimFinalReward(finalRewardIndex) == true)
			{
				finalReward = DailyQuestsData._FinalRewardHC;

				DailyQuestsData._ClaimedFinalRewardsMask |= (short)(1 << (int)finalRewardIndex);

				GameData.Get().PlayerDataHandler.AddHardCurrency(finalReward, true);
			}

			ClaimFinalRewardImpl(finalRewardIndex);

			OnDailyQuestsUpdate();

			return finalReward;
		}

		public void EnableDoubleFinalReward()
		{
			if (DailyQuestsData != null)
			{
				DailyQuestsData._IsDoubleFinalRewardEnabled = true;
			}

			EnableDoubleFinalRewardImpl();

			OnDailyQuestsUpdate();
		}

		public abstract void Initialize();
		public abstract void Deinitialize();

		protected DailyQuestsDataHandlerBase()
		{
		}

		protected abstract void ClaimQuestRewardImpl(int userQuestId, int questDescriptionId);
		protected abstract void ClaimFinalRewardImpl(UserDailyQuestsData.FinalRewardIndex finalRewardIndex);
		protected abstract void EnableDoubleFinalRewardImpl();

		
		/// <summary>
		/// Passes the current data, which may be null; subclasses override this to add work after
		/// listeners are notified.
		/// </summary>
		protected virtual void OnDailyQuestsUpdate()
		{
			if (_OnDailyQuestsUpdate != null)
			{
				_OnDailyQuestsUpdate(DailyQuestsData);
			}
		}
	}
}
