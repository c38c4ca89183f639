/*
 * Extension methods that multiply or divide two Unity Vector2 values component by component,
 * unlike Unity's own scalar operators.
 */
using UnityEngine;

namespace Our
{
	public static class Vector2Extensions
	{
		//! Component-wise product.
		public static Vector2 SimpleMultiplication(this Vector2 vector, Vector2 other)
		{
			// Each axis is scaled on its own, e.g. (2, 3) times (4, 5) gives (8, 15).
			return new Vector2(vector.x * other.x, vector.y * other.y);
		}

		//! Component-wise quotient.
		public static Vector2 SimpleDivide(this Vector2 vector, Vector2 other)
		{
			// A zero component in other yields infinity or NaN on that axis, as float division
			// does, without throwing.
			return new Vector2(vector.x / other.x, vector.y / other.y);
		}
	}
}
