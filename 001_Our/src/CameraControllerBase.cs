using UnityEngine;

namespace Our
{
	/// <summary>
	/// Base of the scene camera's controllers (the base's and the combat's): the camera it moves and
	/// its view; Get() gives the controller of the scene loaded last.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class CameraControllerBase : MonoBehaviour
	{
		private const string TAG = "CameraControllerBase: ";

		private static CameraControllerBase _ActiveController;

		public static CameraControllerBase Get()
		{
			return _ActiveController;
		}

		public Camera Camera
		{
			get { return GetComponent<Camera>(); }
		}

		/// <summary>
		/// The planes around what the camera sees.
		/// </summary>
		public Plane[] FrustumPlanes
		{
			get { return GeometryUtility.CalculateFrustumPlanes(Camera); }
		}

		/// <summary>
		/// How far the view is zoomed out, 0 (closest) to 1 (farthest); the plain controller does not
		/// zoom.
		/// </summary>
		public virtual float GetZoomFactor()
		{
			return 0.0f;
		}

		protected virtual void Awake()
		{
			_ActiveController = this;
		}
	}
}
