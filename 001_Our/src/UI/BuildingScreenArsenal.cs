/*
 * Arsenal building screen that makes itself a scene-wide singleton and hands the arsenal's data
 * handler and base building to the shared building-screen base class. Both overridden properties
 * fetch a fresh value from GameData or MilitaryBaseBuildingArsenal on each access.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Arsenal building screen.
	/// </summary>
	public class BuildingScreenArsenal : BuildingScreenBase
	{
		private const string TAG = "BuildingScreenArsenal: ";
		
		#region API
		/// <summary>
		/// Returns null until an instance has run Awake.
		/// </summary>
		public static BuildingScreenArsenal Get()
		{
			return _Instance;
		}
		#endregion // API
		
		
		#region Protected Properties
		protected ArsenalBuildingDataHandler ArsenalBuildingData
		{
			get
			{
				return GameData.Get().ArsenalBuildingDataHandler;
			}
		}
		#endregion
		
		#region BuildingScreenBase
		public override BuildingDataHandlerBase BuildingDataBase
		{
			get
			{
				return ArsenalBuildingData;
			}
		}
		
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				return MilitaryBaseBuildingArsenal.Get();
			}
		}
		#endregion
		
		#region Private Methods

		private void UpdateComponentsWithID()
		{
		}

		#endregion  // Private Methods
		
		#region Singleton Instance
		private static BuildingScreenArsenal _Instance;
		#endregion

		#region MonoBehaviour Methods
		protected override void Awake()
		{
			if (_Instance == null)
				_Instance = this;
			else
			{
				Debug.LogError("{0}Instance already exists on GameObject: {1}".Format_(TAG, gameObject.name));
				// A duplicate returns before base.Awake, so its base setup is skipped and Get
				// keeps returning the first instance.
				return;
			}

			UpdateComponentsWithID();
			
			base.Awake();
		}
		#endregion  // MonoBehaviour Methods
	}
}
