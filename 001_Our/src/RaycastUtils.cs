using UnityEngine;

namespace Our
{
	public static class RaycastUtils
	{
		/// <summary>
		/// The point of the ground under a screen position (pixels): where the camera's ray through it
		/// meets the ground plane of the active grid (the horizontal plane at height 0 without one).
		/// The ground is flat, so the rotation is always upright. False when the ray misses the
		/// ground.
		/// </summary>
		public static bool TranslateCursorPositionToWorld(Camera camera, int layerMask, Vector2 cursorPosition, out Vector3 worldPosition, out Quaternion worldRotation)
		{
			worldPosition = Vector3.zero;
			worldRotation = Quaternion.identity;

			if (camera == null)
			{
				return false;
			}

			Grid grid = Grid.GetActiveGrid();
			Plane ground = new Plane(Vector3.up, grid != null ? grid.transform.position : Vector3.zero);
			Ray ray = camera.ScreenPointToRay(cursorPosition);

			float distance;
			if (!ground.Raycast(ray, out distance))
			{
				return false;
			}

			worldPosition = ray.GetPoint(distance);
			return true;
		}
	}
}
