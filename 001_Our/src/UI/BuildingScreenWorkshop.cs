/*
 * Adapts the shared building screen base to the workshop. It gives the base the workshop data
 * handler from GameData and the workshop military building, and keeps one static instance that
 * Get() returns.
 */
using UnityEngine;

namespace Our.UI
{
    public class BuildingScreenWorkshop : BuildingScreenBase
    {
		#region -------------------BuildingScreenBase implementation----------------------

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get{ return WorkshopBuildingData; }
		}

		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get{ return MilitaryBaseBuildingWorkshop.Get(); }
		}

		#endregion


		#region -------------------Private Fields---------------------

		const string TAG = "BuildingScreenWorkshop: ";

		protected WorkshopBuildingDataHandler WorkshopBuildingData
		{
			get
			{
				return GameData.Get().WorkshopBuildingDataHandler;
			}
		}

		#endregion


		#region -------------------Private Functions---------------------
		
		protected override void Awake()
		{
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate returns before base.Awake, so the base setup never runs for it, and
				// Get() keeps returning the first instance.
				return;
			}

			UpdateComponentsWithID();

			base.Awake();
		}
		
		void UpdateComponentsWithID()
		{
		}

		#endregion


		#region -------------------Public Functions---------------------

		static BuildingScreenWorkshop _Instance;

        static public BuildingScreenWorkshop Get()
        {
            // Stays null until the first instance's Awake has run.
            return _Instance;
        }

		#endregion

	}
}
