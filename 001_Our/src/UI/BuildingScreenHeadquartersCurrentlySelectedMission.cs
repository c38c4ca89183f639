/*
 * Tracks which mission indicator is selected by wrapping a SelectableUIManager on the same object,
 * with which indicators register. On each selection change it first pushes the current mission
 * data to every mission GUI component on this object. It then raises
 * _OnSelectedMissionIndicatorChanged, which the headquarters screen listens to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(SelectableUIManager))]
	[RequireComponent(typeof(BuildingScreenHeadquartersMissionGui))]
	public class BuildingScreenHeadquartersCurrentlySelectedMission : MonoBehaviour
	{		
		const String TAG = "BuildingScreenHeadquartersCurrentlySelectedMission: ";

		public delegate void OnSelectedMissionIndicatorChangedDelegate( BuildingScreenHeadquartersMissionIndicatorRoot currentMissionIndicator );

		SelectableUIManager _SelectableUIManager;

		List<BuildingScreenHeadquartersMissionGui> _MissionGui = new List<BuildingScreenHeadquartersMissionGui>();

		public OnSelectedMissionIndicatorChangedDelegate _OnSelectedMissionIndicatorChanged;

		public void RegisterMissionIndicator( BuildingScreenHeadquartersMissionIndicator missionIndicator )
		{
			_SelectableUIManager.RegisterSelectableUI( missionIndicator );
		}

		public BuildingScreenHeadquartersMissionIndicator GetCurrentMissionIndicator()
		{
			// Returns null when nothing is selected or the selection is not a mission indicator.
			// The root and mission-data getters pass that null on.
			return _SelectableUIManager.CurrentlySelectedUI as BuildingScreenHeadquartersMissionIndicator;
		}

		public BuildingScreenHeadquartersMissionIndicatorRoot GetCurrentMissionIndicatorRoot()
		{
			BuildingScreenHeadquartersMissionIndicator indicator = GetCurrentMissionIndicator();
			return indicator != null ? indicator.IndicatorRoot : null;
		}

		public MissionConfiguration GetCurrentMissionData()
		{
			BuildingScreenHeadquartersMissionIndicatorRoot indicator = GetCurrentMissionIndicatorRoot();
			return indicator != null	? indicator.MissionData
										: null;
		}

		public void Unselect()
		{
			_SelectableUIManager.Unselect();
		}

		#region Unity Events

		protected void Awake()
		{
			_SelectableUIManager = gameObject.GetOrAddComponent<SelectableUIManager>();

			// on selected mission indicator changed
			_SelectableUIManager._OnSelectionChanged += OnSelectionChanged;

			// Collects this object's mission GUI components once; all of them receive data on
			// every selection change.
			_MissionGui.AddRange( gameObject.GetComponents<BuildingScreenHeadquartersMissionGui>() );
		}

		#endregion

		#region Controllers

		private void OnSelectionChanged( ISelectableUI selectableUI )
		{
			// The GUIs get the data before the event fires. With nothing selected they receive
			// null.
			_MissionGui.ForEach( (g)=> g.SetData(GetCurrentMissionData()));	

			if ( _OnSelectedMissionIndicatorChanged != null )
			{
				_OnSelectedMissionIndicatorChanged( GetCurrentMissionIndicatorRoot() );
			}
		}

		#endregion
	}
}
