/*
 * Builds the save keys for a soldier building's level and its upgrade timer by putting the
 * soldier's game data type ID in front of a fixed suffix.
 */
using UnityEngine;

namespace Our
{
    public static class SoldierBuildingDataHandlerUtils
    {
        private const string TAG = "SoldierBuildingDataHandlerUtils: ";

        /// <summary>
        /// The ID takes the place of {0}, so an ID of "X" gives "X/BuildingLevel".
        /// </summary>
        private const string _SoldierData_BuildingLevel         = "{0}/BuildingLevel";
        private const string _SoldierData_BuildingTimer         = "{0}/BuildingUpgradeTimer";

        public static string GetSoldierBuildingLevelSaveKey( string soldierGameDataTypeID )
        {
            return _SoldierData_BuildingLevel.Format_( soldierGameDataTypeID ); 
        }

        public static string GetSoldierBuildingUpgradeTimerSaveKey( string soldierGameDataTypeID )
        {
            return _SoldierData_BuildingTimer.Format_( soldierGameDataTypeID ); 
        }
    }
}
