/*
 * Runs the single building info screen. It holds the current building and its data handler, and
 * picks one of three detail panels on the same object: soldier, cover or other. Opening calls
 * SetData, which unbinds and closes the old state, stores the new pair, subscribes to level
 * changes and opens the matching panel; the screen is then opened. Becoming visible rebuilds the
 * name, the image and the panel, and becoming invisible clears the data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class MilitaryBaseBuildingInfoScreen : BaseUnityUIScreen
	{
		private const string TAG = "MilitaryBaseBuildingInfoScreen: ";

		/// <summary>
		/// Set by the first instance to wake. Get returns null until then.
		/// </summary>
		private static MilitaryBaseBuildingInfoScreen _Instance = null;
	

		private List<Button> _CloseButtons = null;
		private Text _BuildingNameText = null;
		private BuildingImageGui _BuildingImageGui = null;


		private NewRequiredComponentsWithID _NewComponentsWithID = null;
		private MilitaryBaseBuildingBase _CurrentBuilding = null;
		private BuildingDataHandlerBase _CurrentBuildingData = null;
		
		private MilitaryBaseBuildingInfoSoldier _MilitaryBaseBuildingInfoSoldier = null;
		private MilitaryBaseBuildingInfoCover _MilitaryBaseBuildingInfoCover = null;
		private MilitaryBaseBuildingInfoNonUnit _MilitaryBaseBuildingInfoNonUnit = null;
		private MilitaryBaseBuildingInfoBase _CurrentBuildingInfo = null;


		[SerializeField, RequiredComponentID(typeof(Button), true)]
		protected string _CloseButtonComponentID = "close_button";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		protected string _BuildingNameTextComponentID = "building_name_text";
		[SerializeField, RequiredComponentID(typeof(BuildingImageGui), true)]
		protected string _BuildingImageGuiComponentID = "building_image_gui";



		/// <summary>
		/// Lazily fetches the ID registry component, adding it to the GameObject if it is missing.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				
				return _NewComponentsWithID;
			}
		}

		void UpdateComponentsWithID()
		{
			_CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
			_BuildingNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingNameTextComponentID);
			_BuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_BuildingImageGuiComponentID);
		}



		public static MilitaryBaseBuildingInfoScreen Get()
		{
			return _Instance;
		}

		public void OpenScreen(MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
		{
			// Closing first lets the old data be swapped out through the normal close path before
			// the new building is set.
			if(IsOpenedOrOpening)
			{
				CloseScreen();
			}

			SetData(building, buildingData);
			OpenScreen();
		}

		public void OpenScreen(SoldierDataHandlerBase soldierDataHandler)
		{
			// The building is taken from the soldier building screen that matches this soldier.
			// The data handler is the soldier's own building handler.
			SoldierBuildingScreenBase soldierBuildingScreen = SoldierBuildingScreenBase.GetSoldierBuildingScreen(soldierDataHandler);
			OpenScreen(soldierBuildingScreen.MilitaryBaseBuilding, soldierDataHandler.BuildingDataHandler);
		}

		protected override void Awake()
		{
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// A duplicate instance returns here, so it never runs base.Awake, resolves no
				// components and wires no close buttons.
				Debug.LogError("MilitaryBaseBuildingInfoScreen: Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			UpdateComponentsWithID();
			
			_MilitaryBaseBuildingInfoSoldier = GetComponent<MilitaryBaseBuildingInfoSoldier>();
			_MilitaryBaseBuildingInfoCover = GetComponent<MilitaryBaseBuildingInfoCover>();
			_MilitaryBaseBuildingInfoNonUnit = GetComponent<MilitaryBaseBuildingInfoNonUnit>();

			base.Awake();

			// Listeners are added once per Awake; every registered close button just closes the
			// screen.
			_CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));
		}
		
		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
			
			RebuildGUI();
		}
		
		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();

			// Clearing the data unsubscribes from level changes and closes all panels.
			// _CurrentBuildingInfo keeps its old value because OnAfterDataChange does nothing for
			// null data.
			SetData(null, null);
		}


		/// <summary>
		/// Requires data from SetData and a chosen panel. The image uses the level reported by the
		/// active panel.
		/// </summary>
		protected void RebuildGUI()
		{
			_BuildingNameText.text = _CurrentBuildingData.BuildingName;
			
			_BuildingImageGui.SetBuilding(_CurrentBuilding, _CurrentBuildingInfo.GetIndicatedBuildingLevel());

			_CurrentBuildingInfo.RebuildGUI();
		}

		void SetData(MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
		{
			OnBeforeDataChange();
			
			_CurrentBuilding = building;
			_CurrentBuildingData = buildingData;

			OnAfterDataChange();
		}
		
		void OnBeforeDataChange()
		{
			if(_CurrentBuildingData != null)
			{
				// Removing the handler from the old data keeps an earlier building from rebuilding
				// this screen after a switch.
				_CurrentBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			}

			// All three panels are closed no matter which one was active, so at most one is open
			// after OnAfterDataChange.
			_MilitaryBaseBuildingInfoSoldier.Close();
			_MilitaryBaseBuildingInfoCover.Close();
			_MilitaryBaseBuildingInfoNonUnit.Close();
		}

		void OnAfterDataChange()
		{
			if(_CurrentBuildingData != null)
			{
				_CurrentBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;

				// The soldier interface is checked before the cover interface, so a handler that
				// implements both gets the soldier panel. Any other handler gets the non-unit
				// panel.
				if(_CurrentBuildingData is ISoldierBuildingDataHandler)
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoSoldier;
				}
				else if(_CurrentBuildingData is ICoverBuildingDataHandler)
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoCover;
				}
				else 
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoNonUnit;
				}
				
				_CurrentBuildingInfo.Open(_CurrentBuildingData);
			}
		}


		void OnCloseButtonClicked()
		{
			CloseScreen();
		}
		

		/// <summary>
		/// The arguments are ignored, and the whole screen is rebuilt for the current data.
		/// </summary>
		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}
	}
}
