/*
 * Extends the mission GUI with the selected mission's description, the objectives for the second
 * and third star, and the coins and resources still to be earned. It lets the base rebuild handle
 * name, badge and level, then fills its own five labels. When no mission is set, it uses
 * placeholder strings and an empty reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenHeadquartersMissionGuiExtended : BuildingScreenHeadquartersMissionGui
	{
		const String TAG = "BuildingScreenHeadquartersMissionGuiExtended: ";

		// --- Variables ---
		// Components
		Text _SelectedMissionDescriptionLabel;
		Text _SecondStarObjectiveLabel;
		Text _ThirdStarObjectiveLabel;
		Text _SelectedMissionSoftCurrencyLabel;
		Text _SelectedMissionResourcesLabel;

		/// <summary>
		/// Unlike the base class, these IDs are not checked for emptiness: all five lookups run,
		/// and all five labels are written on every rebuild.
		/// </summary>
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _SelectedMissionDescriptionLabelComponentID = "selected_mission_description_label";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _SecondStarObjectiveLabelComponentID = "2nd_star_objective_label";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _ThirdStarObjectiveLabelComponentID = "3rd_star_objective_label";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _SelectedMissionSoftCurrencyLabelComponentID = "selected_mission_soft_currency_label";
		[SerializeField] [RequiredComponentID(typeof(Text), true)]		String _SelectedMissionResourcesLabelComponentID = "selected_mission_resources_label";
		
		[SerializeField] LocalisedString _EmptyMissionDescription = new LocalisedString();
		[SerializeField] LocalisedString _EmptyMissionStarTime = new LocalisedString();
		[SerializeField] LocalisedString _SecondStarObjective = new LocalisedString( "2nd_star_objective" );
		[SerializeField] LocalisedString _ThirdStarObjective = new LocalisedString( "3rd_star_objective" );
		
		// --- Methods ---
		private void UpdateComponentsWithID()
		{
			_SelectedMissionDescriptionLabel		= NewComponentsWithID.GetRegisteredComponent<Text>( _SelectedMissionDescriptionLabelComponentID );
			_SecondStarObjectiveLabel				= NewComponentsWithID.GetRegisteredComponent<Text>( _SecondStarObjectiveLabelComponentID );
			_ThirdStarObjectiveLabel				= NewComponentsWithID.GetRegisteredComponent<Text>( _ThirdStarObjectiveLabelComponentID );
			_SelectedMissionSoftCurrencyLabel		= NewComponentsWithID.GetRegisteredComponent<Text>( _SelectedMissionSoftCurrencyLabelComponentID );
			_SelectedMissionResourcesLabel			= NewComponentsWithID.GetRegisteredComponent<Text>( _SelectedMissionResourcesLabelComponentID );
		}

		#region Unity events
		protected void Awake()
		{
			// Its own labels are resolved first; base.Awake then runs the base class's lookups and
			// animator setup, so both sets of fields are ready.
			UpdateComponentsWithID();

			base.Awake();
		}

		#endregion

		#region Controller
		protected override void RebuildGUI()
		{
			// After the base rebuild, the code below runs without the base's play-mode check.
			base.RebuildGUI();

			bool isValid = MissionConfiguration != null;

			String missionDescription;
			String estimatedRetreatTime;
			String estimatedCompletionTime;
			MissionConfiguration.RewardData starReward;

			if ( !isValid )
			{
				missionDescription			= (String)_EmptyMissionDescription;
				estimatedRetreatTime		= (String)_EmptyMissionStarTime;
				estimatedCompletionTime		= (String)_EmptyMissionStarTime;
				// A default RewardData supplies the coin and resource values shown when no mission
				// is set.
				starReward					= new MissionConfiguration.RewardData();
			}
			else
			{
				missionDescription			= MissionConfiguration.MissionDescription;
				// The first-objective time feeds the second-star label and the second-objective
				// time feeds the third-star label. Each is formatted by TimeUtils and inserted
				// through its localised format string.
				estimatedRetreatTime		= TimeUtils.FormatStaticTime( MissionConfiguration.TimeForFirstObjective );
				estimatedCompletionTime		= TimeUtils.FormatStaticTime( MissionConfiguration.TimeForSecondObjective );
				// The mission computes the remaining reward from the player's current star result.
				starReward					= MissionConfiguration.CalculateRemainingRewardForStars( MissionConfiguration.GetPlayerStarResult() );
			}

			_SelectedMissionDescriptionLabel.text		= missionDescription;
			_SecondStarObjectiveLabel.text				= _SecondStarObjective.Format( estimatedRetreatTime );
			_ThirdStarObjectiveLabel.text				= _ThirdStarObjective.Format( estimatedCompletionTime );
			_SelectedMissionSoftCurrencyLabel.text		= starReward._Coins.ToString();
			_SelectedMissionResourcesLabel.text			= starReward._Resources.ToString();
		}
		#endregion
	}
}
