/*
 * Shows the healing time left for one hospital bed as a HUD progress bar. Start subscribes to the
 * hospital's start and finish healing events and to the injured-count event of each soldier
 * handler present at that moment, and OnDestroy walks the handlers again to unsubscribe. Every
 * event reruns UpdateState. UpdateState selects the occupied bed with the longest remaining heal
 * time and enables the component while healing is ongoing, and the overrides read that bed's
 * values.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// HUD Building Special Progress Bar with hospital preperties.
	/// </summary>
    public class HUDBuildingSpecialProgressBarHospital : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarHospital: ";

		/// <summary>
		/// Bed shown by the bar; -1 when no bed is selected.
		/// </summary>
		private int _BedIndex = -1;

        protected override void Start()
        {
            base.Start();
			var gameData = GameData.Get();
			gameData.HospitalDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
			gameData.HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
			var soldiersCount = gameData.GetSoldierDataHandlersCount();
			for(int i = 0; i < soldiersCount; ++i)
			{
				var soldierDataHandler = gameData.GetSoldierDataHandler(i);
				soldierDataHandler._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
			}
			UpdateState();
        }

		protected void OnDestroy()
		{
			var gameData = GameData.Get();
			gameData.HospitalDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
			gameData.HospitalDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;
			// The count is read again at destroy time, so it matches the one used in Start only
			// while the set of soldier handlers is unchanged.
			var soldiersCount = gameData.GetSoldierDataHandlersCount();
			for(int i = 0; i < soldiersCount; ++i)
			{
				var soldierDataHandler = gameData.GetSoldierDataHandler(i);
				soldierDataHandler._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
			}
		}

        protected override float GetProgressBarRelativeProgress()
        {
			var hospitalDataHandler = GameData.Get().HospitalDataHandler;
            float elapsedTrainingTime = hospitalDataHandler.GetRemainingSecondsToHeal(_BedIndex);
			// The local holds remaining seconds, so the bar shows the remaining share: 30 s left
			// of a 120 s reference gives 0.25.
			return Mathf.Clamp01(elapsedTrainingTime / hospitalDataHandler.GetReferenceHealingDuration(_BedIndex));
        }

        protected override int GetRemainingTimeSeconds()
        {
			var hospitalDataHandler = GameData.Get().HospitalDataHandler;
			// The cast truncates any fraction of a second.
			return (int)hospitalDataHandler.GetRemainingSecondsToHeal(_BedIndex);
        }

		private void UpdateState()
		{
			var hospitalDataHandler = GameData.Get().HospitalDataHandler;
			_BedIndex = -1;
			bool hasOngoingSpecialization = false;
			if (hospitalDataHandler.IsBuildingBuilt)
			{
				hasOngoingSpecialization = hospitalDataHandler.IsHealingSoldiers();
				if (hasOngoingSpecialization)
				{
					_BedIndex = -1;
					// Only beds below CurrentHealCapacity are scanned. Occupied beds compete on
					// remaining time, and ties keep the lower index.
					for (int i = 0; i < hospitalDataHandler.CurrentHealCapacity; ++i)
					{
						if(hospitalDataHandler.IsBedOccupied(i))
						{
							if(!_BedIndex.IsValidIndex() || hospitalDataHandler.GetRemainingSecondsToHeal(i) > hospitalDataHandler.GetRemainingSecondsToHeal(_BedIndex))
							{
								_BedIndex = i;
							}
						}
					}
					// The component is enabled while IsHealingSoldiers is true, whether or not a
					// bed was picked.
					enabled = true;
					return;
				}
			}
			enabled = false;
		}

		private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			UpdateState();
		}

		private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			UpdateState();
		}

		private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
		{
			UpdateState();
		}
    }
}
