using UnityEngine;

namespace Our
{
	/// <summary>
	/// The camera of a combat scene, looking down on the grid.
	/// </summary>
	public class CombatCameraController : CameraControllerBase
	{
		private const string TAG = "CombatCameraController: ";

		private static CombatCameraController _Instance;

		public static new CombatCameraController Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			base.Awake();
			_Instance = this;
		}

		/// <summary>
		/// The vertical planes (facing +X) through the leftmost and the rightmost point of the ground
		/// in view.
		/// </summary>
		public void CalcLeftRightMostVisiblePlanes(out Plane leftMostPlane, out Plane rightMostPlane)
		{
			Vector3 left, right;
			Quaternion rotation;
			Vector2 middle = new Vector2(0.0f, Camera.pixelHeight * 0.5f);

			RaycastUtils.TranslateCursorPositionToWorld(Camera, 0, middle, out left, out rotation);
			middle.x = Camera.pixelWidth;
			RaycastUtils.TranslateCursorPositionToWorld(Camera, 0, middle, out right, out rotation);

			leftMostPlane = new Plane(Vector3.right, left);
			rightMostPlane = new Plane(Vector3.right, right);
		}
	}
}
