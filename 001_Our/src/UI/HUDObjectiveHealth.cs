/*
 * Shows the health of the nearest DestructableObjective on this object or its parents as a
 * world-space progress bar. The bar starts full and the objective is looked up again every frame.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDObjectiveHealth : MonoBehaviour
    {
        private const string TAG = "HUDObjectiveHealth: ";

        private ProgressBarHUDComponent _CachedHealthBar = null;

        void Start()
        {
            _CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
            _CachedHealthBar.SetRelativeProgress(1.0f);
        }
        void Update()
        {
            DestructableObjective objective = this.GetComponentOrInParents<DestructableObjective>();
            if(objective != null)
            {
                // The health fraction is clamped to 0..1 before being shown; a missing objective
                // only logs a warning and leaves the bar unchanged.
                _CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(objective.Health / objective.MaxHealth));
            }
            else
            {
                Debug.LogWarning(TAG + "Objective component not found on parents.");
            }
        }
    }
}
