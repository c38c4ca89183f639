/*
 * Holds an additive and a multiplicative adjustment for a numeric property, merges several into
 * one and applies the result to int or float values.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace Our
{
    [Serializable]
    public class GameDataPropertyModifier
    {
        private const string TAG = "GameDataPropertyModifier: ";

        [HideInInspector]
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_AbosluteValueModifier")]
        public int   _AbsoluteValueModifier = 0;
        
        [SerializeField]  [HideInInspector]
        public float _RelativeValueModifier = 1.0f;


        public void Combine(GameDataPropertyModifier otherPropertyModifier)
        {
            // Relative factors combine by adding their offsets from 1, so 1.2 and 1.1 give 1.3,
            // not 1.32.
            this._RelativeValueModifier += otherPropertyModifier._RelativeValueModifier - 1;
            this._AbsoluteValueModifier += otherPropertyModifier._AbsoluteValueModifier;
        }

        /// <summary>
        /// Modifies value using internal logic. Keeps integer return value.
        /// </summary>
        public int ModifyValue(int value)
        {
            return Mathf.RoundToInt(ModifyValue((float)value));
        }

        /// <summary>
        /// Modifies value using internal logic
        /// </summary>
        public float ModifyValue(float value)
        {
            // The absolute part is added before scaling: 100 with +10 and ×1.5 gives 165.
            return (value + this._AbsoluteValueModifier) * this._RelativeValueModifier;
        }
    }
}
