/*
 * Formats an integer by picking one entry from a serialized list, scaling the value by that
 * entry's multiplier and passing the result to its localised format.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    // Utility class that gives the ability to format an integer as a string with the suitable metric prefix
    [Serializable]
    public class NumberFormatterWithMetricPrefix
    {
        private const string TAG = "NumberFormatterWithMetricPrefix: ";

        [SerializeField]
        private List<ConditionedFormat> _Formats = new List<ConditionedFormat>();

        [Serializable]
        private struct ConditionedFormat
        {
            public int _MinValue;
            public float _Multiplier;
            public LocalisedString _Format;

            public ConditionedFormat(int minValue, float multiplier, LocalisedString format)
            {
                _MinValue = minValue;
                _Multiplier = multiplier;
                _Format = format;
            }
        }

        public string Format(int value)
        {
            ConditionedFormat format = FindFormat(value);
            return format._Format.Format(value * format._Multiplier);
        }

        /// <summary>
        /// Entry 0 is the fallback and is taken even if its _MinValue exceeds value. A later entry
        /// with a non-null format replaces the pick only when its _MinValue is at most value and
        /// above the current pick's, so the largest qualifying threshold wins. Example: thresholds
        /// 0, 1000, 1000000 with value 25000 pick the 1000 entry, and Format scales 25000 by that
        /// entry's multiplier.
        /// </summary>
        private ConditionedFormat FindFormat(int value)
        {
            ConditionedFormat result = _Formats.Count > 0 ? _Formats[0] : new ConditionedFormat();

            for (int i = 1; i < _Formats.Count; ++i)
            {
                ConditionedFormat format = _Formats[i];
                if (format._Format != null)
                {
                    if (format._MinValue <= value && format._MinValue > result._MinValue)
                        result = format;
                }
            }

            return result;
        }
    }
}
