/*
 * Keeps a turret's health bar, found in the HUD anchor's UI instance, in step with the turret's
 * health. The bar starts full and is updated every frame from the TurretBase on this object or its
 * parents.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDTurretHealth : MonoBehaviour
    {
        private const string                        TAG                 = "HUDTurretHealth: ";
        private ProgressBarHUDComponent             _CachedHealthBar    = null;
        private TurretBase                          _CachedTurret       = null;

        private void Start()
        {
            _CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
            _CachedHealthBar.SetRelativeProgress(1.0f);

            _CachedTurret   = this.GetComponentOrInParents<TurretBase>();
            if(_CachedTurret == null)
            {
                Debug.LogWarning(TAG + "Turret component not found on parents."); 
            }
        }

        private void Update()
        {
            // Health over max health, clamped to 0..1; for example, 45 of 60 gives 0.75.
            _CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(_CachedTurret.Health / _CachedTurret.MaxHealth));
        }
    }
}
