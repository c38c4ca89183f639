// Stand-in for the Unity engine's UnityEngine.Physics and RaycastHit: there is no physics world, so a cast hits nothing.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
