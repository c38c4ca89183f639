/*
 * Air blast ability record: the shared ability values plus a maximum travel range, with a copy
 * that the skill tree can modify.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
    [Serializable]
    public class SpecialAbilityAirBlastData : SoldierDataHandlerBase.SpecialAbilityDataBase
    {
        [IncrementedNumberColumn]
        [JsonProperty]
        [SerializeField]
        public float _MaxTravelRange;

        public SpecialAbilityAirBlastData() { }

        /// <summary>
        /// Copy lists each field by hand, so a new field must be added here too or copies will lose
        /// it.
        /// </summary>
        public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
        {
            var copy = new SpecialAbilityAirBlastData();
            copy._Range = _Range;
            copy._Cooldown = _Cooldown;
            copy._CommandPointsCost = _CommandPointsCost;
            copy._MaxTravelRange = _MaxTravelRange;
            return copy;
        }
    }
}
