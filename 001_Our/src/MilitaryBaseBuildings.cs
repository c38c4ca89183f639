using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    // Manages all the military base buildings (i.e. buildings in the user military base, fetches a building given a building
    // data handler, and so on) relying on MilitaryBaseController
    public class MilitaryBaseBuildings : MonoBehaviour
    {
        private const string TAG = "MilitaryBaseBuildings: ";

        private List<MilitaryBaseBuildingBase> _Buildings = new List<MilitaryBaseBuildingBase>();

        /// <summary>
        /// There is no static instance; the registry is owned by MilitaryBaseController and is
        /// reached through it.
        /// </summary>
        public static MilitaryBaseBuildings Get()
        {
            return MilitaryBaseController.Get().Buildings;
        }

        /// <summary>
        /// Registering the same building twice leaves a single entry.
        /// </summary>
        public void Register(MilitaryBaseBuildingBase building)
        {
            _Buildings.AddWithoutDuplicate(building);
        }

        public void Unregister(MilitaryBaseBuildingBase building)
        {
            _Buildings.Remove(building);
        }

        /// <summary>
        /// Returns the first registered building whose data handler is the given one by reference,
        /// or null if none matches.
        /// </summary>
        public MilitaryBaseBuildingBase Find(BuildingDataHandlerBase buildingDataHandler)
        {
            MilitaryBaseBuildingBase result = null;
            // The loop stops as soon as a match is found.
            for (int i = 0; result == null && i < _Buildings.Count; ++i)
            {
                if (_Buildings[i].BaseBuildingData == buildingDataHandler)
                    result = _Buildings[i];
            }

            return result;
        }
    }
}
