/*
 * Shows an arrow image while a chosen renderer is outside the active camera's frustum and rotates
 * the arrow toward the offscreen target. Visibility is checked every frame, and the image is
 * toggled only when the state flips.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDOffscreenIndicator : MonoBehaviour
    {
        private const string TAG = "HUDOffscreenIndicator: ";
        /// <summary>
        /// Holds whether the indicator image is currently shown, which is true while the target is
        /// offscreen.
        /// </summary>
        private bool _LastVisible = false;
        private UnityEngine.UI.Image _CachedImage = null;
        [SerializeField]
        protected Renderer _RendererToIndicate = null;

        void Start()
        {
            if (CombatCameraController.Get() == null)
            {
                gameObject.SetActive(false);
            }
            _CachedImage = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            // reset forces the image state to be applied once, whatever the cached flag holds.
            UpdateIndicatorVisibility(true);
            if (_RendererToIndicate == null)
            {
                Debug.LogError(TAG + "Renderer to indicate offscreen is not set on: " + gameObject.name);
            }
        }
        void Update()
        {
            UpdateIndicatorVisibility(false);
        }
        private void UpdateIndicatorVisibility(bool reset)
        {
            if(IsVisible())
            {
                if(_LastVisible || reset)
                {
                    _CachedImage.gameObject.SetActive(false);
                    _LastVisible = false;
                }   
            }
            else if(_LastVisible == false || reset)
            {
                PrepareIndicator();
                _CachedImage.gameObject.SetActive(true);
                _LastVisible = true;
            }
        }
        protected void PrepareIndicator()
        {
            Vector2 viewportPos = Camera.main.WorldToViewportPoint(transform.position);
            viewportPos -= new Vector2(0.5f, 0.5f);
            viewportPos.Normalize();
            // The angle comes from the horizontal part of the direction away from the viewport
            // centre. For example, direction (0.6, 0.8) gives dot 0.6, then (1.6 * 0.5) = 0.8,
            // then (1 - 0.8) * 180 = 36 degrees; due right gives 0 and due left gives 180.
            float angle = ((1.0f - ((Vector2.Dot(viewportPos, new Vector2(1.0f, 0.0f)) + 1.0f) * 0.5f)) * 180.0f);
            _CachedImage.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
        }
        public bool IsVisible()
        {
            // The target counts as visible when its renderer's bounds intersect the camera
            // controller's frustum planes.
            return GeometryUtility.TestPlanesAABB(CameraControllerBase.Get().FrustumPlanes, _RendererToIndicate.bounds);
        }
    }
}
