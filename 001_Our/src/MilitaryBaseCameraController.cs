using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
	/// <summary>
	/// The camera over the military base; it zooms between the nearest and the farthest
	/// orthographic size. A drag that starts on a camera drag component (an emplacement's HUD
	/// button) is that component's to take: the camera asks it while the drag runs.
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

		private ICameraDragComponentInterface _DragComponent;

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

		#region Methods -> Private

		private static ICameraDragComponentInterface GetDragComponentUnderPointer()
		{
			List<RaycastResult> hits = new List<RaycastResult>();
			EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, hits);
			return hits.Count > 0 ? hits[0].gameObject.GetComponentInParent<ICameraDragComponentInterface>() : null;
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();
			_Instance = this;
		}

		/// <summary>
		/// The component the pointer went down on is asked each frame of the drag until it decides;
		/// then the drag is its own (a pickup) or the camera's, which pans nothing.
		/// </summary>
		private void Update()
		{
			if (Input.GetMouseButtonDown(0)) {
				_DragComponent = GetDragComponentUnderPointer();
			}
			if (Input.GetMouseButton(0) && _DragComponent != null
				&& _DragComponent.AllowCameraDragProcessing() != (int)AllowCameraDragProcessingStates.Indecisive) {
				_DragComponent = null;
			}
		}

		#endregion // Unity Methods
	}
}
