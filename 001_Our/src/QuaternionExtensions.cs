/*
 * Snaps a rotation to the nearest multiple of 90 degrees on each Euler axis, then rebuilds the
 * quaternion from those angles. For example, angles 44, 46 and 200 become 0, 90 and 180.
 */
using UnityEngine;

namespace Our
{
	public static class QuaternionExtensions
	{
		private const string TAG = "QuaternionExtensions: ";


		public static Quaternion RoundToAxises(this Quaternion rotation)
		{
			Vector3 eulerAngles = rotation.eulerAngles;
			eulerAngles.x = Mathf.RoundToInt(eulerAngles.x / 90.0f) * 90;
			eulerAngles.y = Mathf.RoundToInt(eulerAngles.y / 90.0f) * 90;
			eulerAngles.z = Mathf.RoundToInt(eulerAngles.z / 90.0f) * 90;

			return Quaternion.Euler(eulerAngles);
		}
	}
}
