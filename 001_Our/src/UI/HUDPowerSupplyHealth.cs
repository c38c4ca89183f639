/*
 * Shows the health of the PowerGeneratorBase on this object or its parents as a world-space
 * progress bar. The generator is found once in Start, and the bar is refreshed from it every
 * frame.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDPowerSupplyHealth : MonoBehaviour
    {
        private const string TAG = "HUDPowerSupplyHealth: ";

        private ProgressBarHUDComponent _CachedHealthBar = null;
        private PowerGeneratorBase _CachedGenerator = null;

        void Start()
        {
            _CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
            _CachedHealthBar.SetRelativeProgress(1.0f);
            // The generator is cached once here, unlike the cover and objective health bars, which
            // search every frame.
            _CachedGenerator = this.GetComponentOrInParents<PowerGeneratorBase>();
            if(_CachedGenerator == null)
            {
                Debug.LogWarning(TAG + "Generator component not found on parents.");
            }
        }
        void Update()
        {
            // The health fraction is clamped to 0..1 before it is shown.
            _CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(_CachedGenerator.Health / _CachedGenerator.MaxHealth));
        }
    }
}
