/*
 * Shows one scout mission: its class label, its time label and its reward indicators, which are
 * handed the whole MissionData. RebuildGUI fills all three once from the current Data. While a
 * scout is on the mission, Update rewrites the time label every frame from the scrapyard's ongoing
 * mission timer. Otherwise the label shows the mission's full duration and is written only on
 * rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A scout mission of the scrapyard: its class, its time (the time left while a scout is on
	/// it) and its rewards; its data is a MissionData.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ScrapyardScoutMissionDataGui : GuiDataComponentBase
	{
		#region Types

		/// <summary>
		/// A scout mission and the slot of the scout on it (-1 when no scout is on it).
		/// </summary>
		public class MissionData
		{
			public ScrapyardBuildingDataHandler.ScoutMissionData _MissionData;
			public int _OngoingMissionIndex = -1;

			public MissionData(ScrapyardBuildingDataHandler.ScoutMissionData missionData, int ongoingMissionIndex)
			{
				_MissionData = missionData;
				_OngoingMissionIndex = ongoingMissionIndex;
			}
		}

		#endregion // Types

		#region Constants -> Private

		private const string TAG = "ScrapyardScoutMissionDataGui: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _MissionClassLabelComponentID = "mission_class_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _MissionTimeLabelComponentID = "mission_time_label";

		[RequiredComponentID(typeof(ScrapyardScoutMissionRewardIndicators), true)]
		[SerializeField]
		private string _RewardIndicatorsComponentID = "mission_reward_indicators";

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public MissionData Mission
		{
			get { return Data as MissionData; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public override bool CheckDataValidity(object data)
		{
			// Null is accepted so the component can be cleared; RebuildGUI then returns early and
			// leaves the labels as they were.
			return data == null || data is MissionData;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void RebuildGUI()
		{
			if (Mission == null) {
				return;
			}

			// The localisation key is built from the class enum's name in upper case, so a class
			// value named Easy reads the string "SCOUT_MISSION_CLASS_EASY".
			GetRegisteredComponentWithID<Text>(_MissionClassLabelComponentID).text = Localisation.Get().GetString("SCOUT_MISSION_CLASS_" + Mission._MissionData._MissionClass.ToString().ToUpperInvariant());
			UpdateTimeLabel();
			GetRegisteredComponentWithID<ScrapyardScoutMissionRewardIndicators>(_RewardIndicatorsComponentID).DisplayRewards(Mission);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Update()
		{
			// Only an ongoing mission counts down, so a mission waiting for a scout costs nothing
			// per frame.
			if (Mission != null && Mission._OngoingMissionIndex.IsValidIndex()) {
				UpdateTimeLabel();
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void UpdateTimeLabel()
		{
			// Even with a valid index the handler may return no timer; the label then falls back
			// to the mission's full duration, as for a mission not started.
			IRemainingTime timer = Mission._OngoingMissionIndex.IsValidIndex() ? GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionTimer(Mission._OngoingMissionIndex) : null;
			float seconds = timer != null ? timer.GetRemainingTimeSecons() : Mission._MissionData.MissionDurationSecs;

			// Rounding up means 59.2 seconds left shows as 60, and the label reaches 0 only once
			// no fraction of a second remains.
			GetRegisteredComponentWithID<Text>(_MissionTimeLabelComponentID).text = TimeUtils.FormatStaticTime(Mathf.CeilToInt(seconds));
		}

		#endregion // Methods -> Private
	}
}
