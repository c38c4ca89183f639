using UnityEngine;

namespace Our
{
	/// <summary>
	/// The camera over the military base; it zooms between the nearest and the farthest
	/// orthographic size.
	/// </summary>
	public class MilitaryBaseCameraController : CameraControllerBase
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseCameraController: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private float _MinOrthographicSize = 3f;

		[SerializeField]
		private float _MaxOrthographicSize = 10f;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static MilitaryBaseCameraController _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static new CameraControllerBase Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		public override float GetZoomFactor()
		{
			return Mathf.InverseLerp(_MinOrthographicSize, _MaxOrthographicSize, Camera.orthographicSize);
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();
			_Instance = this;
		}

		#endregion // Unity Methods
	}
}
