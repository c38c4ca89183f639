/*
 * Shows the upgrade time left for an emplacement in the workshop as a HUD progress bar. Start
 * subscribes to the emplacement upgrade start and finish events, OnDestroy removes them, and each
 * event reruns UpdateState. UpdateState stores the first upgrading emplacement in _Emplacement and
 * enables the component only when one exists. The overrides read that emplacement's upgrade timer.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// HUD Building Special Progress Bar with Workshop properties.
	/// </summary>
    public class HUDBuildingSpecialProgressBarWorkshop : HUDBuildingSpecialProgressBarBase
    {
        private const string TAG = "HUDBuildingSpecialProgressBarWorkshop: ";

		/// <summary>
		/// Emplacement shown by the bar; null when none is upgrading.
		/// </summary>
		private EmplacementDataHandlerBase _Emplacement;

        protected override void Start()
        {
            base.Start();
			var gameData = GameData.Get();
			gameData.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading += OnEmplacementStartUpgrading;
			gameData.WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading += OnEmplacementFinishUpgrading;
			UpdateState();
        }

		protected void OnDestroy()
		{
            var gameData = GameData.Get();
			gameData.WorkshopBuildingDataHandler._OnEmplacementStartUpgrading -= OnEmplacementStartUpgrading;
			gameData.WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading -= OnEmplacementFinishUpgrading;
		}

        protected override float GetProgressBarRelativeProgress()
        {
			float upgradingRemainingTimeSecsl = _Emplacement.UpgradeTimer.GetRemainingTimeSecons();
			// Remaining time over the next level's upgrade time: 120 s left of 480 s gives 0.25.
			return Mathf.Clamp01(upgradingRemainingTimeSecsl / _Emplacement.GetNextLevelEmplacementData()._UpgradeTime);
        }

        protected override int GetRemainingTimeSeconds()
        {
			return (int)_Emplacement.UpgradeTimer.GetRemainingTimeSecons();
        }

		private void UpdateState()
		{
			var buildingDataHandler = GameData.Get().WorkshopBuildingDataHandler;
            _Emplacement = null;
			if (buildingDataHandler.IsBuildingBuilt)
			{
				// Find returns the first match in list order, or null when none matches. This bar
				// therefore shows list order rather than the longest remaining time.
				_Emplacement = buildingDataHandler.EmplacementList.Find((EmplacementDataHandlerBase e) => e.IsUpgrading());
				if(_Emplacement != null)
				{
					enabled = true;
					return;
				}
			}
			enabled = false;
		}

		private void OnEmplacementStartUpgrading(EmplacementDataHandlerBase emplacementDataHandler)
		{
			UpdateState();
		}

		private void OnEmplacementFinishUpgrading(EmplacementDataHandlerBase emplacementDataHandler)
		{
			UpdateState();
		}
    }
}
