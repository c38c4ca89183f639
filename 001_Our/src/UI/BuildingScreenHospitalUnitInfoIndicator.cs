/*
 * Pairs a soldier indicator with a drag-to-create component for one soldier. Initialize passes the
 * soldier to the sibling BuildingScreenHospitalSoldierIndicator and routes its button clicks here.
 * It also renames the GameObject to the soldier's type ID, initializes dragging and then sets the
 * tutorial button IDs. A click starts healing for a created soldier. Otherwise it opens the
 * military base info screen and closes the hospital screen until that screen closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.UI;


namespace Our.UI
{
	[RequireComponent(typeof(DynamicScreenComponent))]
	[RequireComponent(typeof(BuildingScreenHospitalSoldierIndicator))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenHospitalUnitInfoIndicator : ScreenComponentBase
	{
		private const string TAG = "BuildingScreenHospitalUnitInfoIndicator: ";
		private const bool CheckForErrors = true;
	
	////////////////////////////////////
	// Members
	////////////////////////////////////
		private UnitCreationStartByDrag  _UnitCreationStartByDrag;
		/// <summary>
		/// Fetched or added on the first Initialize call.
		/// </summary>
		private BuildingScreenHospitalSoldierIndicator	_SoldierIndicator;

		[RequiredComponentID(typeof(UnitCreationStartByDrag), true)]
		[SerializeField]
		protected string _UnitCreationStartByDragComponentID = "unit_creation_start_by_drag";
		

		////////////////////////////////////
		// Methods
		////////////////////////////////////

		private void UpdateComponentsWithID()
		{
			_UnitCreationStartByDrag = NewComponentsWithID.GetRegisteredComponent<UnitCreationStartByDrag>(_UnitCreationStartByDragComponentID);
		}

		public SoldierDataHandlerBase SoldierData
		{
			get
			{
				// Throws a NullReferenceException if Initialize has not yet run.
				return _SoldierIndicator.SoldierData;
			}
		}

		//------------------------------------------------------------------------
		public void Initialize(SoldierDataHandlerBase soldierDataHandler, UnitCreationStartByDragIndicatorParent  unitCreationStartByDragIndicatorParent)
		{
			if (_SoldierIndicator == null)
			{
				_SoldierIndicator = this.gameObject.GetOrAddComponent<BuildingScreenHospitalSoldierIndicator>();
			}
			_SoldierIndicator.SetData(soldierDataHandler);
			// Removing before adding keeps exactly one handler when Initialize runs again for
			// reused instances.
			_SoldierIndicator._OnSoldierButtonClicked -= this.OnSoldierButtonClicked;
			_SoldierIndicator._OnSoldierButtonClicked += this.OnSoldierButtonClicked;
	
			// The rename happens before UpdateTutorialImportantButton, which reads button parent
			// names. A button directly under this object therefore gets an ID built from the
			// soldier type ID.
			gameObject.name = soldierDataHandler.GameDataTypeID;

			_UnitCreationStartByDrag.Initialize(soldierDataHandler, unitCreationStartByDragIndicatorParent);

			this._SoldierIndicator.UpdateTutorialImportantButton();
		}
		
		private void OnSoldierButtonClicked(SoldierDataHandlerBase soldierData)
		{
			if (soldierData.IsSoldierCreated)
			{
				GameData.Get().HospitalDataHandler.StartHealingSoldier(soldierData);
			}
			else
			{
				// Open military base building infomation
				MilitaryBaseBuildingInfoScreen militaryBaseBuildingInfoScreen = MilitaryBaseBuildingInfoScreen.Get();
				BuildingScreenHospital buildingScreenHospital = BuildingScreenHospital.Get();
				
				// The info screen opens with this indicator's own soldier, not the clicked
				// argument; both come from the same SoldierData.
				militaryBaseBuildingInfoScreen.OpenScreen(this.SoldierData);
				
				if (buildingScreenHospital.IsOpenedOrOpening)
				{
					// The one-shot handler is registered before the hospital closes, so the
					// hospital reopens when the info screen closes.
					militaryBaseBuildingInfoScreen._OnScreenClosingOneShot += buildingScreenHospital.OpenScreen;
					buildingScreenHospital.CloseScreen();
				}
			}
		}

		protected void Awake()
		{
			// The component lookup runs before base.Awake.
			this.UpdateComponentsWithID();
			
			base.Awake();
		}
	}
}
