using UnityEngine;

namespace RaldaroUtil
{
	/// <summary>
	/// Time that runs on while the game is paused or time-scaled.
	/// </summary>
	public static class RealTime
	{
		#region Properties
		//! the last frame's duration, unaffected by Time.timeScale.
		public static float DeltaTime
		{
			get { return Time.unscaledDeltaTime; }
		}
		#endregion
	}
}
