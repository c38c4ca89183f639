/*
 * Shows the health of the nearest Cover on this object or its parents as a world-space progress
 * bar. The bar starts full and is refreshed every frame.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDCoverHealth : MonoBehaviour
    {
        private const string TAG = "HUDCoverHealth: ";

        private ProgressBarHUDComponent _CachedHealthBar = null;

        void Start()
        {
            _CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
            _CachedHealthBar.SetRelativeProgress(1.0f);
        }
        void Update()
        {
            Cover cover = this.GetComponentOrInParents<Cover>();
            if(cover != null)
            {
                // The health fraction is clamped to 0..1, so values outside the health range
                // cannot overflow the bar.
                _CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(cover.Health / cover.MaxHealth));
            }
            else
            {
                Debug.LogWarning(TAG + "Cover component not found on parents.");
            }
        }
    }
}
