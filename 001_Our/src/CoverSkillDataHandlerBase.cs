/*
 * Wraps one set of cover property modifiers as a skill, so the skill tree can fold them into a
 * cover modifier object that it passes in.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Our
{
    [Serializable]
    public class CoverSkillDataHandlerBase : SkillDataHandlerBase
    { 
        const string TAG = "CoverSkillDataHandlerBase: ";

        [SerializeField]
        public CoverDataHandlerBase.CoverPropertiesModifiers _CoverPropertiesModifiers;

        public override void Initialize(string saveKeyPrefix, IGameDataWithSkillTree parentGameData)
        {
            base.Initialize(saveKeyPrefix, parentGameData);
        }

        public override object CombinePropertyModifiers(object propertyModifiers)
        {
            // The argument must be a CoverPropertiesModifiers, because any other object becomes
            // null here. The same reference comes back after Combine.
            var coverPropertyModifiers = propertyModifiers as CoverDataHandlerBase.CoverPropertiesModifiers;
            CombinePropertyModifiers(ref coverPropertyModifiers);

            return coverPropertyModifiers;
        }

        public void CombinePropertyModifiers(ref CoverDataHandlerBase.CoverPropertiesModifiers coverPropertyModifiers)
        {
            coverPropertyModifiers.Combine(_CoverPropertiesModifiers);
        }
    }
}
