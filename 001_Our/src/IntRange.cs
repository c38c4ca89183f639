/*
 * Serializable integer range with inclusive bounds, whose fields are serialized by both Unity and
 * Json.NET but hidden in the Inspector.
 */
namespace Our
{
    [System.Serializable]
    public struct IntRange
    {
        private const string TAG = "IntRange: ";

        [UnityEngine.SerializeField]
        [Newtonsoft.Json.JsonProperty]
        [UnityEngine.HideInInspector]
        public int _MinValue;
        [UnityEngine.SerializeField]
        [Newtonsoft.Json.JsonProperty]
        [UnityEngine.HideInInspector]
        public int _MaxValue;

        public IntRange( int minValue , int maxValue )
        {
            this._MinValue = minValue;
            this._MaxValue = maxValue;
        }


        public bool IsIn( int value )
        {
            // Both ends count: IntRange(1, 3) contains 1, 2 and 3. If the minimum exceeds the
            // maximum, no value is in the range.
            return value >= this._MinValue && value <= this._MaxValue;
        }
    }
}
