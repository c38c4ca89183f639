/*
 * Shows the scout mission selected on the scrapyard screen. The mission indicator's button calls
 * in here with itself, and its mission data fills the panel. When the scrapyard allows it, the
 * mission's rewards are then collected with an animation of them flying.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The scrapyard screen's panel of the selected scout mission; selecting a mission whose scout
	/// is back collects its rewards (they fly to the status bar).
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenScrapyardSelectedMissionIndicator : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "BuildingScreenScrapyardSelectedMissionIndicator: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(ScrapyardScoutMissionDataGui), true)]
		[SerializeField]
		private string _SelectedMissionDataGuiComponentID = "selected_mission_data_gui";

		#endregion // Fields -> Serialized

		#region Methods -> Public

		public void SelectAndCollectRewardsIfPossible(BuildingScreenScrapyardMissionIndicator missionIndicator)
		{
			if (missionIndicator == null) {
				return;
			}

			ScrapyardScoutMissionDataGui selectedMission = NewRequiredComponentsWithID.GetRegisteredComponent<ScrapyardScoutMissionDataGui>(this, _SelectedMissionDataGuiComponentID);
			ScrapyardScoutMissionDataGui.MissionData missionData = missionIndicator.MissionData;
			// The panel shows the mission even when nothing can be collected.
			selectedMission.SetData(missionData, true);

			ScrapyardBuildingDataHandler scrapyard = GameData.Get().ScrapyardDataHandler;
			if (scrapyard.CanCollectRewardsFromMission(missionData._OngoingMissionIndex)) {
				// The search includes inactive children.
				ScrapyardScoutMissionRewardIndicators rewardIndicators = selectedMission.GetComponentInChildren<ScrapyardScoutMissionRewardIndicators>(true);
				// The animation is built before collecting and run only if
				// CollectRewardsFromMission returns true. A failed collection shows no rewards
				// flying.
				Action animateCollecting = rewardIndicators.PrepareActionToAnimateCollectingRewards(missionData);

				if (scrapyard.CollectRewardsFromMission(missionData._OngoingMissionIndex)) {
					animateCollecting();
				}
			}
		}

		#endregion // Methods -> Public
	}
}
