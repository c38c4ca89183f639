using System;
using UnityEngine;

namespace Our
{
	public static class MathUtils
	{
		#region Constant and Static Fields
		static private readonly string TAG = "MathUtils: ";
		#endregion


		#region Public / Instance Methods
		//! -1, 0 or 1; unlike Mathf.Sign, zero gives 0.
		public static int Sign(int value)
		{
			return value > 0 ? 1 : (value < 0 ? -1 : 0);
		}


		//! Comparison for sorting: -1, 0 or 1.
		public static int Compare(double lhs, double rhs)
		{
			return lhs < rhs ? -1 : (lhs > rhs ? 1 : 0);
		}


		/// <summary>
		/// Moves current towards target by at most maxDelta (the sign of maxDelta is ignored) and never
		/// past the target.
		/// </summary>
		public static float DeltaInterpolation(float current, int target, float maxDelta)
		{
			float step = Mathf.Abs(maxDelta);
			if (Mathf.Abs(target - current) <= step)
				return target;

			return current + (target > current ? step : -step);
		}


		/// <summary>
		/// Frame-rate independent spring: covers the part 1 - e^(-strength*deltaTime) of the way to the
		/// target each call.
		/// </summary>
		public static float SpringLerp(float current, float target, float strength, float deltaTime)
		{
			return Mathf.Lerp(current, target, 1f - (float)Math.Exp(-strength * deltaTime));
		}
		#endregion
	}
}
