/*
 * Turns an integer, or a float rounded to the nearest integer, into display text. Digits are split
 * into groups of three joined by a configurable separator, and the result is placed into a
 * configurable format pattern. Every overload ends in Format(int, int), which formats the maximum
 * only when the pattern asks for it.
 */
using UnityEngine;

namespace Our
{
    [System.Serializable]
    public class IntegerValueUIFormatter
    {
        private const string TAG = "IntegerValueUIFormatter: ";

        /// <summary>
        /// The single-argument overloads pass this as the maximum, so a pattern containing {1}
        /// shows 0 in that slot.
        /// </summary>
        public const int NO_MAX_VALUE = 0;

        [TooltipAttribute("String format of value. Use {0} for current value and {1} for maximum value. {1} (maximum value) can be ommited.")]
        [SerializeField]
        private string _Format = "{0}";
        [SerializeField]
        private string _SeparatorBetweenThousands = " ";

        public string Format(int value, int maxValue)
        {
            // The maximum is inserted only when the exact text "{1}" appears in the pattern;
            // otherwise only the value is passed.
            bool hasMaximum = _Format.Contains("{1}");
            string valueString = FormatInteger(value);
            string resultString;
            if (hasMaximum)
            {
                string maxValueString = FormatInteger(maxValue);
                resultString = _Format.Format_(valueString, maxValueString);
            }
            else
            {
                resultString = _Format.Format_(valueString);
            }
            return resultString;
        }

        public string Format(float value, float maxValue)
        {
            // Both numbers are rounded to the nearest integer first, so the grouping code never
            // sees a fractional part.
            return Format(Mathf.RoundToInt(value), Mathf.RoundToInt(maxValue));
        }

        public string Format(int value)
        {
            return Format(value, NO_MAX_VALUE);
        }

        public string Format(float value)
        {
            return Format(Mathf.RoundToInt(value));
        }

        private string FormatInteger(int value)
        {
            string result;
            string valueString = value.ToString();
            // With no separator configured, the digits are returned ungrouped.
            if (_SeparatorBetweenThousands.IsEmptyOrNull())
            {
                result = valueString;
            }
            else
            {
                // Example: "1234567" has length 7, so (7-1)/3 = 2 full groups start at index 7-6 =
                // 1, giving "1", "234" and "567", joined as "1 234 567"; "999" gives 0 groups and
                // stays whole.
                int countOfThousands = (valueString.Length - 1) / 3;
                int startFormattingIndex = valueString.Length - countOfThousands * 3;
                string[] digitGroups = new string[countOfThousands + 1];
                digitGroups[0] = valueString.Substring(0, startFormattingIndex);
                for (int i = 0; i < countOfThousands; i++)
                {
                    digitGroups[i + 1] = valueString.Substring(i * 3 + startFormattingIndex, 3);
                }
                result = string.Join(_SeparatorBetweenThousands, digitGroups);
            }
            
            return result;
        }
    }
}
