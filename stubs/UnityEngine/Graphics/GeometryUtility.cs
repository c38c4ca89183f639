// Stand-in for the Unity engine's UnityEngine.GeometryUtility: camera frustum planes and the box test (plain math).
namespace UnityEngine
{
	public static class GeometryUtility
	{
		//! Left, right, bottom, top, near, far; each normal points into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 nlb = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n)), nrb = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 nlt = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n)), nrt = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 flb = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f)), frb = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 flt = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f)), frt = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
			Vector3 inside = (nlb + nrt + flb + frt) * 0.25f;
			return new[]
			{
				Inward(nlb, nlt, flb, inside), Inward(nrb, nrt, frb, inside),
				Inward(nlb, nrb, flb, inside), Inward(nlt, nrt, flt, inside),
				Inward(nlb, nrb, nlt, inside), Inward(flb, frb, flt, inside)
			};
		}

		static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Plane plane = new Plane(Vector3.Cross(b - a, c - a), a);
			if (plane.GetDistanceToPoint(inside) < 0f) plane = new Plane(-plane.normal, a);
			return plane;
		}

		//! False when the box lies wholly behind any plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 nrm = p.normal;
				float r = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}
}
