using UnityEngine;

namespace Our
{
	public static class Math3d
	{
		/// <summary>
		/// Where the line through the ray meets the plane (either side of the ray's origin); false,
		/// and the ray's origin, when they are parallel.
		/// </summary>
		public static bool LinePlaneIntersection(out Vector3 intersection, Ray line, Plane plane)
		{
			float denominator = Vector3.Dot(line.direction, plane.normal);

			if (Mathf.Approximately(denominator, 0.0f))
			{
				intersection = line.origin;
				return false;
			}

			float distance = -plane.GetDistanceToPoint(line.origin) / denominator;
			intersection = line.origin + line.direction * distance;
			return true;
		}
	}
}
