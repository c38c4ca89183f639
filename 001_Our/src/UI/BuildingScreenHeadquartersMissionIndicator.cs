/*
 * Represents one mission on a set's map. Initialize binds it to its root, fills the mission GUIs,
 * sets the map sprite and places the info marker. Selection arrives through ISelectableUI: being
 * selected notifies the owning set and sets the badge state on every mission GUI here. The set
 * uses each indicator's distance to its marker to decide which one is closest to a point, which
 * the raycast filter relies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(BuildingScreenHeadquartersMissionGui))]
	public class BuildingScreenHeadquartersMissionIndicator : ScreenComponentBase, ISelectableUI
	{
		const string TAG = "BuildingScreenHeadquartersMissionIndicator: ";

		// Components
		Image _MapImage;
		RectTransform _InfoIndicator;
		Button _MissionSelectButton;

		[SerializeField] [RequiredComponentID(typeof(Image), true)]			String _MapImageComponentID = "map_image";
		[SerializeField] [RequiredComponentID(typeof(RectTransform), true)]	String _InfoIndicatorComponentID = "info_indicator";
		[SerializeField] [RequiredComponentID(typeof(Button), true)]		String _MissionSelectButtonComponentID = "mission_select_button";
		
		/// <summary>
		/// Filled in Awake from this object's GUI components; Initialize and SetSelected pass their
		/// calls on to all of them.
		/// </summary>
		List<BuildingScreenHeadquartersMissionGui> _MissionGui = new List<BuildingScreenHeadquartersMissionGui>();

		private void UpdateComponentsWithID()
		{
			_MapImage				= NewComponentsWithID.GetRegisteredComponent<Image>( _MapImageComponentID );
			_InfoIndicator = NewComponentsWithID.GetRegisteredComponent<RectTransform>( _InfoIndicatorComponentID );
			_MissionSelectButton	= NewComponentsWithID.GetRegisteredComponent<Button>( _MissionSelectButtonComponentID );
		}

		/// <summary>
		/// Called when the back ref <c>ISelectableUI</c> is selected.
		/// </summary>
		public OnSetSelectedUIDelegate	OnSetSelectedUI		{ get; set; }
		public BuildingScreenHeadquartersMissionIndicatorRoot IndicatorRoot	{ get; private set; }

		public void Initialize( BuildingScreenHeadquartersMissionIndicatorRoot indicatorRoot )
		{
			IndicatorRoot	= indicatorRoot;

			// Initialize must run before SetSelected, IsClosestIndicatorInSet or a click, since
			// all of them read IndicatorRoot.
			_MissionGui.ForEach( (g)=> g.SetData(IndicatorRoot.MissionData) );
			_MapImage.sprite = IndicatorRoot.MapGraphicConfiguration._Sprite;
			
			Vector2 uiCoordinates				= IndicatorRoot.MapGraphicConfiguration._IndicatorRelativePosition;
			// y is flipped because anchors count from the bottom, so (0.25, 0.1) becomes (0.25,
			// 0.9). Setting equal min and max pins the marker to that point.
			uiCoordinates.y						= 1.0f - uiCoordinates.y;
			_InfoIndicator.anchorMin			= uiCoordinates;
			_InfoIndicator.anchorMax			= uiCoordinates;
		}

		public void SetSelected( bool selected )
		{
			if ( selected )
			{
				// Only selection notifies the set; deselection just updates the GUIs.
				IndicatorRoot.MissionSetUI.OnMissionIndicatorSelected( IndicatorRoot );
			}
			_MissionGui.ForEach( (g)=> g.SetSelected(selected) );
		}

		/// <summary>
		/// Determines whether this indicator is the closest indicator of all indicators of the
		/// same set for the specified world point.
		/// </summary>
		public bool IsClosestIndicatorInSet( Vector3 worldPoint )
		{
			return IndicatorRoot.MissionSetUI.GetClosestMissionIndicatorRoot( worldPoint ) == IndicatorRoot;
		}

		/// <summary>
		/// Calculates the distance between this indicator and the specified world point.
		/// </summary>
		public float CalculateIndicatorDistance( Vector3 worldPoint )
		{
			// Measured from the info marker's world position, not from this indicator's own
			// transform.
			return Vector3.Distance( _InfoIndicator.position, worldPoint );
		}

		protected void Awake()
		{
			UpdateComponentsWithID();

			_MissionGui.Clear();
			_MissionGui.AddRange( GetComponents<BuildingScreenHeadquartersMissionGui>() );

			base.Awake();

			_MissionSelectButton.onClick.AddListener( OnMissionSelectButtonClicked );
		}

		private void OnMissionSelectButtonClicked()
		{
			// A click opens the mission when it can be opened, then selects this indicator either
			// way.
			if ( IndicatorRoot.MissionData.CanBeOpened() )
			{
				IndicatorRoot.MissionData.Open();
			}

			this.Select();
		}
	}
}
