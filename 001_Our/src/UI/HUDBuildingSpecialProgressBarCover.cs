/*
 * Shows the time left on one cover being created in the cover building as a HUD progress bar.
 * Start subscribes to the building's start and finish events and to the count-change event of
 * every cover handler, and OnDestroy removes the same handlers. Each of these events reruns
 * UpdateState. UpdateState stores the active creation slot with the most time left in _SlotIndex
 * and enables the component while creation is ongoing. The two overrides read that slot's timer
 * for the base class.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// HUD Building Special Progress Bar cover.
	/// </summary>
    public class HUDBuildingSpecialProgressBarCover : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarCover: ";

		/// <summary>
		/// Creating slot shown by the bar; -1 means no slot has been chosen.
		/// </summary>
		private int _SlotIndex = -1;

		protected override void Start()
        {
            base.Start();
			var gameData = GameData.Get();
			gameData.CoverBuildingDataHandler._OnStartedCreatingCover += OnStartedCreatingCover;
			gameData.CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;
			foreach (var coverHandler in CoverDataHandlerHelper.CoverDataHandlerList)
			{
				coverHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
			}
			// Sets the starting state, because the events only report changes made later.
			UpdateState();
		}

		protected void OnDestroy()
		{
			var gameData = GameData.Get();
			gameData.CoverBuildingDataHandler._OnStartedCreatingCover -= OnStartedCreatingCover;
			gameData.CoverBuildingDataHandler._OnFinishedCreatingCover -= OnFinishedCreatingCover;

			foreach (var coverHandler in CoverDataHandlerHelper.CoverDataHandlerList)
			{
				coverHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
			}
		}

		protected override float GetProgressBarRelativeProgress()
		{
			var buildingDataHandler = GameData.Get().CoverBuildingDataHandler;
			float creatingCoverRemainingTimeSecsl = buildingDataHandler.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons();
			// The result is the share of time still remaining: 45 s left of a 180 s reference
			// gives 0.25, and any time above the reference clamps to 1.
			return Mathf.Clamp01(creatingCoverRemainingTimeSecsl / buildingDataHandler.GetReferenceCreateCoverTime(_SlotIndex));
        }

        protected override int GetRemainingTimeSeconds()
        {
			var buildingDataHandler = GameData.Get().CoverBuildingDataHandler;
			// The cast truncates, so 12.9 s left reads as 12.
			return (int)buildingDataHandler.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons();
		}

		private void UpdateState()
		{
			var buildingDataHandler = GameData.Get().CoverBuildingDataHandler;
			// Reset first, so a slot chosen earlier cannot survive when nothing is being created
			// now.
			_SlotIndex = -1;
			bool hasOngoingSpecialization = false;
			if (buildingDataHandler.IsBuildingBuilt)
			{
				hasOngoingSpecialization = buildingDataHandler.IsCreatingCovers();
				if (hasOngoingSpecialization)
				{
					for (int slotIndex=0; slotIndex < buildingDataHandler.GetCurrentPlayerCreatingCoverSlotsCount();++slotIndex)
					{
						if(buildingDataHandler.IsCreatingCover(slotIndex))
						{
							// The strict comparison keeps the lowest index on ties; with 30, 90
							// and 60 s left in slots 0 to 2, slot 1 wins.
							if(!_SlotIndex.IsValidIndex() || buildingDataHandler.GetCreatingCoverTimer(slotIndex).GetRemainingTimeSecons() > buildingDataHandler.GetCreatingCoverTimer(_SlotIndex).GetRemainingTimeSecons())
							{
								_SlotIndex = slotIndex;
							}
						}
					}
					// The component is enabled whenever IsCreatingCovers is true, even if no slot
					// passed the check above.
					enabled = true;
					return;
				}
			}
			// Reached when the building is not built or nothing is being created.
			enabled = false;
		}

		private void OnStartedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
		{
			UpdateState();
		}

		private void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
		{
			UpdateState();
		}

		private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
		{
			UpdateState();
		}
    }
}
