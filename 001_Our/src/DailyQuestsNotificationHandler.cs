/*
 * Shows at most one daily quest message per check and records in the save which of three messages
 * were already shown in the current quest cycle. UpdateNotifications detects a new cycle through a
 * changed expire timestamp, clears the shown mask, then picks the first eligible message in
 * priority order. When a message cannot be shown yet, a timer retries it. When none is due, the
 * timer is set to wake at the expire-warning threshold. Screen and tutorial events re-run the
 * check only while the timer runs, a level load always does, and closing a shown message also runs
 * it.
 */
using System;
using UnityEngine;
using Our.UI;

namespace Our
{
	[Serializable]
	public class DailyQuestsNotificationHandler
	{
		private const string TAG = "DailyQuestsNotificationHandler: ";

		/// <summary>
		/// Each value is a bit position in the saved shown-messages mask, so reordering values
		/// changes how existing saves are read.
		/// </summary>
		private enum MessageType
		{
			NewQuests,
			ClaimFinalReward,
			ExpireWarning,
		}


		[SerializeField]
		[TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Hours)]
		[Tooltip("Maximal remaining DQ reset time to display warning notification.")]
		private int _ExpireWarningMaxTime = 1800; // 30 minutes

		[SerializeField]
		[TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
		[Tooltip("Interval for attempting to display a DQ notification - used when cannot display the notification. " +
			"(It's not used for checking whether there is a notification to display.)")]
		private int _NotificationAttemptInterval = 10;

		[Tooltip("Notification message to inform user that there are new daily quests.")]
		[SerializeField]
		private LocalisedString _NewQuestsMessage = new LocalisedString("DQ_NEW_QUESTS_NOTIFICATION");

		[Tooltip("Notification message to inform user that they can claim final reward.")]
		[SerializeField]
		private LocalisedString _ClaimFinalRewardMessage = new LocalisedString("DQ_CLAIM_FINAL_REWARD");

		[Tooltip("Notification message for warning that daily quests are about to expire.")]
		[SerializeField]
		private LocalisedString _ExpireWarningMessage = new LocalisedString("DQ_EXPIRE_WARNING");


		/// <summary>
		/// The saved expire timestamp tells which quest cycle the saved mask belongs to.
		/// </summary>
		private const string _LastExpireTimeSaveKey = "DailyQuests/Notifications/LastExpireTime";
		private const string _DisplayedMessagesMaskSaveKey = "DailyQuests/Notifications/DisplayedMessages";


		/// <summary>
		/// One timer serves both for retrying a blocked message and for waking at the
		/// expire-warning threshold; when it reaches zero it re-runs UpdateNotifications.
		/// </summary>
		private GameDataTimer _NotificationsTimer = new GameDataTimer();


		/// <summary>
		/// Starts with Deinitialize so a repeated call does not subscribe the handlers twice.
		/// FadeScreen and RestrictiveScreensWatcher may be absent, while MessageBoxScreen and App
		/// are used without a null check.
		/// </summary>
		public void Initialize()
		{ 
			Deinitialize();

			_NotificationsTimer._OnReachZero += OnNotificationTimerReachZero;

			if (RestrictiveScreensWatcher.Get() != null)
			{
				RestrictiveScreensWatcher.Get()._OnStateChanged += OnRestrictiveStateChanged;
			}

			if (FadeScreen.Get() != null)
			{
				FadeScreen.Get()._OnScreenBecameInvisible += OnFadeScreenClosed;
			}

			MessageBoxScreen.Get()._OnScreenBecameInvisible += OnMessageBoxClosed;

			App.Get().OnFinishLevelLoad += OnLevelLoaded;

			TutorialFlowController._OnTutorialRunningStateChanged += OnTutorialRunningStateChanged;
		}

		public void Deinitialize()
		{
			_NotificationsTimer._OnReachZero -= OnNotificationTimerReachZero;

			if (RestrictiveScreensWatcher.Get() != null)
			{
				RestrictiveScreensWatcher.Get()._OnStateChanged -= OnRestrictiveStateChanged;
			}

			if (FadeScreen.Get() != null)
			{
				FadeScreen.Get()._OnScreenBecameInvisible -= OnFadeScreenClosed;
			}

			MessageBoxScreen.Get()._OnScreenBecameInvisible -= OnMessageBoxClosed;

			App.Get().OnFinishLevelLoad -= OnLevelLoaded;

			TutorialFlowController._OnTutorialRunningStateChanged -= OnTutorialRunningStateChanged;
		}

		public void UpdateNotifications()
		{
			UserDailyQuestsData dqData = DailyQuests.Get().GetDailyQuestsData();

			// With no data, the saved cycle and mask are reset and the timer stops, so the next
			// data set counts as a new cycle.
			if (dqData == null)
			{
				GameSaveController.Get().SetDouble(_LastExpireTimeSaveKey, 0.0);
				ClearDisplayedMessagesInSave();
				_NotificationsTimer.StopTimer();
				return;
			}

			double lastExpireTime = GameSaveController.Get().GetDouble(_LastExpireTimeSaveKey, 0.0);

			// Timestamps are compared as floats, so very close values count as the same cycle. A
			// change clears the mask so all three messages can show again.
			if (Mathf.Approximately((float)dqData._ExpireTimestamp, (float)lastExpireTime) == false)
			{
				GameSaveController.Get().SetDouble(_LastExpireTimeSaveKey, dqData._ExpireTimestamp);
				ClearDisplayedMessagesInSave();
			}

			int displayedMessagesMask = GameSaveController.Get().GetInt(_DisplayedMessagesMaskSaveKey, 0);

			// One message per call, in the order new quests, claim final reward, expire warning.
			// Closing the box calls UpdateNotifications, which moves on to the next eligible
			// message.
			if (CanDisplayNewQuestsMessage(dqData, displayedMessagesMask) == true)
			{
				DisplayMessage(dqData, MessageType.NewQuests);
			}
			else if (CanDisplayClaimFinalRewardMessage(dqData, displayedMessagesMask) == true)
			{
				DisplayMessage(dqData, MessageType.ClaimFinalReward);
			}
			else if (CanDisplayExpireWarningMessage(dqData, displayedMessagesMask) == true)
			{
				DisplayMessage(dqData, MessageType.ExpireWarning);
			}
			else
			{
				// Nothing to show now, so wait until the remaining time reaches the warning
				// threshold. For example, 5000 left with a threshold of 1800 gives a 3200 timer.
				// Inside the threshold there is nothing left to wait for, so the timer stops.
				float remainingTime = dqData.CalculateRemainingTime();
			
				if (remainingTime >= _ExpireWarningMaxTime)
				{
					_NotificationsTimer.StartTimer(Mathf.CeilToInt(remainingTime - _ExpireWarningMaxTime));
				}
				else
				{
					_NotificationsTimer.StopTimer();
				}
			}
		}

		/// <summary>
		/// Depends only on the mask, so this message comes first in every new cycle.
		/// </summary>
		private bool CanDisplayNewQuestsMessage(UserDailyQuestsData dqData, int displayedMessagesMask)
		{ 
			return WasMessageDisplayed(displayedMessagesMask, MessageType.NewQuests) == false;
		}

		private bool CanDisplayClaimFinalRewardMessage(UserDailyQuestsData dqData, int displayedMessagesMask)
		{

			return dqData.CanReachAndClaimFinalReward() == true &&
						WasMessageDisplayed(displayedMessagesMask, MessageType.ClaimFinalReward) == false;
		}

		private bool CanDisplayExpireWarningMessage(UserDailyQuestsData dqData, int displayedMessagesMask)
		{
			return dqData.CalculateRemainingTime() <= _ExpireWarningMaxTime &&
						dqData.FinishedAllQuests() == false &&
						WasMessageDisplayed(displayedMessagesMask, MessageType.ExpireWarning) == false;
		}

		/// <summary>
		/// If the screen state blocks messages, nothing is marked and the timer retries after
		/// _NotificationAttemptInterval. Otherwise the message is marked as shown and the timer
		/// stops, even for an unknown type where no box appears.
		/// </summary>
		private void DisplayMessage(UserDailyQuestsData dqData, MessageType messageType)
		{
			if (CanDisplayMessage() == true)
			{
				LocalisedString messageLocString;
				switch (messageType)
				{
					case MessageType.NewQuests:
						messageLocString = _NewQuestsMessage;
						break;
					case MessageType.ClaimFinalReward:
						messageLocString = _ClaimFinalRewardMessage;
						break;
					case MessageType.ExpireWarning:
						messageLocString = _ExpireWarningMessage;
						break;
					default:
						Debug.LogError(TAG + "Unknown message type: {0}!".Format_(messageType));
						messageLocString = null;
						break;
				}

				if (messageLocString != null)
				{
					// The localised text is formatted with the player's user name.
					MessageBoxScreen.ShowMessage(
						messageLocString.Format(GameData.Get().PlayerDataHandler.GetUserName()),
						MessageBoxScreen.MessageIconType.Info,
						UpdateNotifications);
				}

				SetDisplayedMessageInSave(messageType);
				_NotificationsTimer.StopTimer();
			}
			else
			{
				_NotificationsTimer.StartTimer(_NotificationAttemptInterval);
			}
		}

		private int SetDisplayedMessageInSave(MessageType messageType)
		{
			int displayedMessagesMask = GameSaveController.Get().GetInt(_DisplayedMessagesMaskSaveKey);
			// Masking with 0x1f keeps the shift count from 0 to 31, the bit range of an int.
			displayedMessagesMask |= 1 << ((int)messageType & 0x1f);
			GameSaveController.Get().SetInt(_DisplayedMessagesMaskSaveKey, displayedMessagesMask);

			return displayedMessagesMask;
		}

		private bool WasMessageDisplayed(int messageMask, MessageType messageType)
		{
			return messageMask.ContainsBit((int)messageType);
		}

		private int ClearDisplayedMessagesInSave()
		{
			int displayedMessagesMask = 0;
			GameSaveController.Get().SetInt(_DisplayedMessagesMaskSaveKey, displayedMessagesMask);

			return displayedMessagesMask;
		}

		/// <summary>
		/// A message needs no running tutorial, no visible message box, the player in the military
		/// base and no restrictive screen open.
		/// </summary>
		private bool CanDisplayMessage()
		{
			return TutorialFlowController.TutorialRunning == false &&
					MessageBoxScreen.Get().IsVisible == false &&
					MilitaryBaseController.IsInMilitaryBase() &&
					RestrictiveScreensWatcher.Get().IsRestrictiveScreenOpened == false;
		}


		private void OnNotificationTimerReachZero(GameDataTimer timer)
		{
			UpdateNotifications();
		}

		/// <summary>
		/// Re-checks only while the timer runs, that is while a message waits for a retry or the
		/// threshold wake-up is pending; the fade, message box and tutorial handlers follow the
		/// same rule.
		/// </summary>
		private void OnRestrictiveStateChanged(bool isRestrictiveScreenOpened)
		{
			if (isRestrictiveScreenOpened == false && CanDisplayMessage() == true && _NotificationsTimer.IsRunning == true)
			{
				UpdateNotifications();
			}
		}

		private void OnFadeScreenClosed()
		{
			if (CanDisplayMessage() == true && _NotificationsTimer.IsRunning == true)
			{
				UpdateNotifications();
			}
		}

		private void OnMessageBoxClosed()
		{
			if (CanDisplayMessage() == true && _NotificationsTimer.IsRunning == true)
			{
				UpdateNotifications();
			}
		}

		/// <summary>
		/// Re-subscribes after a level load so the handlers attach to whatever instances the Get
		/// calls return now, then re-checks without conditions.
		/// </summary>
		private void OnLevelLoaded()
		{
			Deinitialize();
			Initialize();
			UpdateNotifications();
		}

		private void OnTutorialRunningStateChanged(bool isTutorialRunning)
		{
			if (isTutorialRunning == false && CanDisplayMessage() == true && _NotificationsTimer.IsRunning == true)
			{
				UpdateNotifications();
			}
		}
	}
}
