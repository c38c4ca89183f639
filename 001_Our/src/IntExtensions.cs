/*
 * Integer helpers for checking the -1 invalid-index marker and for testing single bits.
 */
using UnityEngine;

namespace Our
{
	public static class IntExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "IntExtensions: ";
		public const int _InvalidIndex = -1;
		#endregion


		#region Public / Instance Methods
		public static bool IsValidIndex(this int index)
		{
			// Only the sign is checked, so any non-negative value counts and there is no upper
			// bound.
			return index >= 0;
		}


		public static bool ContainsBit(this int value, int bitIndex)
		{
			// Example: 5 is 101 in binary, so bit 2 gives true and bit 1 gives false.
			return (value & (1 << bitIndex)) != 0;
		}
		#endregion
	}
}
