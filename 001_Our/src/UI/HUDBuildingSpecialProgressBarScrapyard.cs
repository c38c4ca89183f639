/*
 * Shows the time left on one running scout mission of the scrapyard as a HUD progress bar. Start
 * subscribes to the mission start and finish events, OnDestroy removes them, and both events rerun
 * UpdateState. UpdateState scans the ongoing-mission slots, ignores missions whose rewards can
 * already be collected, and keeps the one with the most time left. The component is enabled only
 * when such a slot was found. The overrides then read that slot's timer and mission duration.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// HUD Building Special Progress Bar with scrapyard preperties.
	/// </summary>
    public class HUDBuildingSpecialProgressBarScrapyard : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarScrapyard: ";

		/// <summary>
		/// Mission slot shown by the bar; -1 when no slot qualifies.
		/// </summary>
		private int _SlotIndex = -1;

        protected override void Start()
        {
            base.Start();

			var gameData = GameData.Get();
			gameData.ScrapyardDataHandler._OnScoutMissionStarted += OnScoutMissionStarted;
			gameData.ScrapyardDataHandler._OnScoutMissionFinished += OnScoutMissionFinished;

			UpdateState();
        }

		protected void OnDestroy()
		{
			var gameData = GameData.Get();
			gameData.ScrapyardDataHandler._OnScoutMissionStarted -= OnScoutMissionStarted;
			gameData.ScrapyardDataHandler._OnScoutMissionFinished -= OnScoutMissionFinished;
		}

        protected override float GetProgressBarRelativeProgress()
        {
			var dataHandler = GameData.Get().ScrapyardDataHandler;
			float timePast = dataHandler.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons();
			// The local holds remaining seconds, so this is the remaining share: 600 s left of an
			// 1800 s mission gives about 0.33.
			return Mathf.Clamp01(timePast / dataHandler.GetOngoingScoutMissionData(_SlotIndex).MissionDurationSecs);
        }

        protected override int GetRemainingTimeSeconds()
        {
			var dataHandler = GameData.Get().ScrapyardDataHandler;
			// The cast truncates to whole seconds.
			return (int)dataHandler.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons();
        }

		private void UpdateState()
		{
			var dataHandler = GameData.Get().ScrapyardDataHandler;
            _SlotIndex = -1;

            bool hasOngoingMissions = false;
			
			if (dataHandler.IsBuildingBuilt)
			{
				for(int missionIndex = 0; missionIndex < dataHandler.GetOngoingScoutMissionSlotCount(); ++missionIndex)
				{
                    if (dataHandler.IsOngoingScoutMissionOnSlot(missionIndex))
                    {
                        // Missions whose rewards are already collectable count as done and are
                        // never shown.
                        if (!dataHandler.CanCollectRewardsFromMission(missionIndex))
                        {
                            // The strict comparison keeps the earliest slot when remaining times
                            // are equal.
                            if (!_SlotIndex.IsValidIndex() || dataHandler.GetOngoingScoutMissionTimer(missionIndex).GetRemainingTimeSecons() > dataHandler.GetOngoingScoutMissionTimer(_SlotIndex).GetRemainingTimeSecons())
                            {
                                _SlotIndex = missionIndex;
                            }
                        }
                    }
				}

                // The bar turns on only when a slot actually qualified, not merely when a mission
                // runs.
                hasOngoingMissions = _SlotIndex.IsValidIndex();
                if (hasOngoingMissions)
                {
                    enabled = true;
                    return;
                }
			}

			// Reached when the building is not built or no mission qualified.
			enabled = false;
		}

		private void OnScoutMissionStarted(int ongoingMissionSlotIndex)
		{
			UpdateState();
		}

		private void OnScoutMissionFinished(int ongoingMissionSlotIndex)
		{
			UpdateState();
		}
    }
}
