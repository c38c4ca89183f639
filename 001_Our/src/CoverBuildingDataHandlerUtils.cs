/*
 * Builds per-cover save keys for the cover building's level and upgrade timer by formatting a path
 * template with the cover's game data type id.
 */
using UnityEngine;


namespace Our
{
	public static class CoverBuildingDataHandlerUtils
	{
		private const string TAG = "CoverBuildingDataHandlerUtils: ";

		/// <summary>
		/// Each cover type gets its own key because the id fills the template's {0} slot.
		/// </summary>
		private const string _CoverData_BuildingLevel = "{0}/BuildingLevel";



		public static string GetCoverBuildingLevelSaveKey( string coverGameDataTypeID )
		{
			return _CoverData_BuildingLevel.Format_( coverGameDataTypeID );
		}


		private const string _CoverData_BuildingTimer = "{0}/BuildingUpgradeTimer";

		public static string GetCoverBuildingUpgradeTimerSaveKey( string coverGameDataTypeID )
		{
			return _CoverData_BuildingTimer.Format_( coverGameDataTypeID );
		}
	}
}
