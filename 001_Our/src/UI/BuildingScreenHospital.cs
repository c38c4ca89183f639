/*
 * Hospital building screen held as a single static instance: the first Awake claims it, and any
 * later one logs an error and returns before base setup. It binds the base screen to the hospital
 * data handler and building, and handles healing a soldier and jumping to a soldier's screen.
 */
using UnityEngine;


namespace Our.UI
{
	public class BuildingScreenHospital : BuildingScreenBase
	{
		const string TAG = "BuildingScreenHospital: ";

		static       BuildingScreenHospital 	_Instance;

		protected HospitalBuildingDataHandler HospitalBuildingData
		{
			get { return GameData.Get().HospitalDataHandler; }
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return HospitalBuildingData; }
		}

		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingHospital.Get(); }
		}

		public static BuildingScreenHospital Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError("BuildingScreenHospital: Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void Start()
		{
			base.Start();

		}

		protected void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();
		}

		/// <summary>
		/// When no bed is free, a localized warning is shown and healing doesn't start.
		/// </summary>
		void OnHealSoldierButtonClicked(SoldierDataHandlerBase soldierData)
		{
			if (!HospitalBuildingData.IsAvailableBedForSoldier())
			{
				MessageBoxScreen.ShowMessage(
					Localisation.Get().GetString("HOSPITAL_NO_AVAILABLE_PLACE_FOR_INJURED_SOLDIER"), 
					MessageBoxScreen.MessageIconType.Warning);
			}
			else
			{
				HospitalBuildingData.StartHealingSoldier(soldierData.GameDataTypeID);
			}
		}

		/// <summary>
		/// This screen closes before the soldier screen opens. When no screen matches the soldier,
		/// nothing happens.
		/// </summary>
		void OnOpenSoldierScreenButtonClicked(SoldierDataHandlerBase soldierData)
		{
			SoldierBuildingScreenBase soldierBuildingScreen = SoldierBuildingScreenBase.GetSoldierBuildingScreen(soldierData);
		
			if (soldierBuildingScreen != null)
			{
				CloseScreen();

				soldierBuildingScreen.OpenScreen();
			}
		}
	}
}
