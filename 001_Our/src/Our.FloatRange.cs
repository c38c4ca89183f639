/*
 * A serializable pair of float bounds, written by Newtonsoft.Json and hidden in the inspector,
 * with an inclusive range test, a random value and interpolation.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{	
	[System.Serializable]
	public struct FloatRange
	{
		private const string TAG = "FloatRange: ";

		[JsonProperty]
		[SerializeField]
		[HideInInspector]
		public float _MinValue;

		[JsonProperty]
		[SerializeField]
		[HideInInspector]
		public float _MaxValue;

		//
		// Constructor
		// -----------

		public FloatRange( float minValue, float maxValue )
		{
			_MinValue = minValue;
			_MaxValue = maxValue;
		}

		//
		// Methods
		// -------

		public bool IsIn( float value )
		{
			return ( value >= _MinValue ) && ( value <= _MaxValue );
		}

		public float Random()
		{
			return UnityEngine.Random.Range( _MinValue, _MaxValue );
		}

		public float Lerp( float t )
		{
			// Mathf.Lerp clamps t to 0..1, so bounds 2 and 6 with t = 0.25 give 3.
			return Mathf.Lerp( _MinValue, _MaxValue, t );
		}
	}
}
