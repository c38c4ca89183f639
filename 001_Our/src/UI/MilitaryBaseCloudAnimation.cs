/*
 * Fades a cloud image in as the military base camera zooms past a threshold. The image is hidden
 * until the fade begins and toggled only when the alpha crosses zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	[RequireComponent(typeof(Image))]
	public class MilitaryBaseCloudAnimation : MonoBehaviour
	{
		private const string TAG = "MilitaryBaseCloudAnimation: ";


		[Tooltip("Zoom treshold from which is the cloud visible.")]
		public float _ZoomVisibilityTreshold = 0.8f;

		private CameraControllerBase _CameraController = null;
		
		private Image _CloudImage = null;
		
		private bool _RendererEnabled = false;

	
		private void Start() 
		{
			_CameraController = MilitaryBaseCameraController.Get();
			if(_CameraController == null)
			{
				Debug.LogError("MilitaryBaseCloudAnimation: Camera controller not found in scene!");
			}

			_CloudImage = GetComponent<Image>();
			_CloudImage.enabled = false;
		}

		void Update()
		{
			Color color = _CloudImage.color;
			// Alpha is the zoom above the threshold, scaled so the remaining range maps to 0–1.
			// With a threshold of 0.8, a zoom of 0.9 gives 0.1 × 5 = 0.5, and 0.8 or less gives 0.
			color.a = Mathf.Max(_CameraController.GetZoomFactor() - _ZoomVisibilityTreshold, 0f) * (1f / (1f - _ZoomVisibilityTreshold));
			_CloudImage.color = color;

			// _RendererEnabled tracks the image state so enabled is only written on transitions.
			// It starts false to match the image being disabled in Start.
			if(color.a == 0f)
			{
				if(_RendererEnabled)
				{
					_CloudImage.enabled = false;
					_RendererEnabled = false;
				}
			}
			else
			{
				if(!_RendererEnabled)
				{
					_RendererEnabled = true;
					_CloudImage.enabled = true;
				}
			}
		}
	}
}
