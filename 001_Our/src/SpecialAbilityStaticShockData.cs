/*
 * Static shock ability record: the shared ability values plus a duration that skill modifiers can
 * change.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
    [Serializable]
    public class SpecialAbilityStaticShockData : SoldierDataHandlerBase.SpecialAbilityDataBase
    {
        [IncrementedNumberColumn]
        [JsonProperty]
        [SerializeField]
        public float _Duration;
        public SpecialAbilityStaticShockData() { }

        public override void Modify(SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifier)
        {
            // The base applies the shared modifiers first, then _DurationModifier turns _Duration
            // into its modified value.
            base.Modify(modifier);
            _Duration = modifier._DurationModifier.ModifyValue(_Duration);
        }

        public override SoldierDataHandlerBase.SpecialAbilityDataBase Copy()
        {
            var copy = new SpecialAbilityStaticShockData();
            copy._Range = _Range;
            copy._Cooldown = _Cooldown;
            copy._CommandPointsCost = _CommandPointsCost;
            // The skill tree copies the record before calling Modify, so the stored record keeps
            // its unmodified duration.
            copy._Duration = _Duration;
            return copy;
        }
    }
}
