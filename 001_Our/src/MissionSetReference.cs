/*
 * Refers to a mission set by its serialized ID, finding it in the mission database on demand and
 * caching it until the cached set's ID differs; assigning null stores an empty ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [Serializable]
    public class MissionSetReference
    {
        private const string TAG = "MissionSetReference: ";

        private MissionConfigurationSet _MissionSet;
        [SerializeField]
        private string _MissionSetID = string.Empty;

        public MissionConfigurationSet MissionSet
        {
            get 
            {
                if (_MissionSet == null || _MissionSet._MissionSetID != _MissionSetID)
                {
                    _MissionSet = GameData.Get().MissionDatabaseHandler._MissionSets.Find(d => d != null && d._MissionSetID == _MissionSetID);
                }

                return _MissionSet; 
            }
            set
            {
                _MissionSetID = value != null ? value._MissionSetID : string.Empty;
                // The next get looks the set up again by ID.
                _MissionSet = null;
            }
        }
    }
}
