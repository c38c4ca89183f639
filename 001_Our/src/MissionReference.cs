/*
 * Refers to a mission configuration by its ID plus a reference to its set, both serialized, and
 * resolves the configuration lazily from that set's list. The result is cached while its ID still
 * matches. Assigning a configuration stores its ID and finds the set in the mission database that
 * contains it; assigning null clears both.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [Serializable]
    public class MissionReference
    {
        private const string TAG = "MissionReference: ";

        private MissionConfiguration _MissionData;
        [SerializeField]
        private MissionSetReference _MissionSet = new MissionSetReference();
        [SerializeField]
        private string _MissionID = string.Empty;

        public MissionConfigurationSet MissionSet
        {
            get{ return _MissionSet.MissionSet; }
            set{ _MissionSet.MissionSet = value; }
        }
        
        public MissionConfiguration MissionData
        {
            get 
            {
                // A failed lookup leaves the cache null, so each later get searches again.
                if (_MissionData == null || _MissionData.MissionID != _MissionID)
                {
                    if (MissionSet == null)
                    {
                        _MissionData = null;
                    }
                    else
                    {
                        _MissionData = MissionSet._MissionConfigurationList.Find(d => d != null && d.MissionID == _MissionID);
                    }
                }

                return _MissionData; 
            }
            set
            {
                _MissionID = value != null ? value.MissionID : string.Empty;
                // Dropping the cache makes the next get resolve through the newly found set.
                _MissionData = null;

                if(value != null)
                {
                    MissionSet = GameData.Get().MissionDatabaseHandler._MissionSets.Find(d => d != null && d._MissionConfigurationList.Contains(value));
                }
                else
                {
                    MissionSet = null;
                }
            }
        }

    }
}
