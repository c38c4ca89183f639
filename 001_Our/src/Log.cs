/*
 * Logs a message under its category, wrapped in a rich-text colour tag built from the colour's
 * red, green and blue; alpha is dropped.
 */
using UnityEngine;

namespace Our
{
	public static class Log
	{
		#region Public / Instance Methods
		//! Logs the message under its category, coloured for the console.
		public static void PrintAndLog(string message, Color color, string category)
		{
			string hexColor = ToHex(color.r) + ToHex(color.g) + ToHex(color.b);
			Debug.Log("<color=#" + hexColor + ">[" + category + "] " + message + "</color>");
		}
		#endregion


		#region Private / Instance Methods
		private static string ToHex(float channel)
		{
			// Clamped to 0..1, then scaled to two hex digits: 1 gives "FF".
			return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
		}
		#endregion
	}
}
