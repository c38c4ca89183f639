/*
 * Mirrors a soldier's health and debuffs onto the health bar inside the HUD anchor's UI prefab
 * instance. Start finds the Soldier on this object or its parents, then finds the bar and fills
 * it. Each Update toggles the slow and stun indicators and sets the fill to health over max
 * health.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDSoldierHealth : MonoBehaviour
    {
        private const string                TAG                         = "HUDSoldierHealth: ";
        
        private Soldier                     _CachedSoldier              = null;
        private HealthBarHUDComponent       _CachedHealthBar            = null;
        /// <summary>
        /// The last indicator states sent to the bar. EnableIndicator and DisableIndicator are
        /// called only when a state changes, not every frame.
        /// </summary>
        private bool                        _InStunIndicatorEnabled     = false;
        private bool                        _SlowedIndicatorEnabled     = false;

        private void Start()
        {
            _CachedSoldier   = this.GetComponentOrInParents<Soldier>();
            if(_CachedSoldier == null)
            {
                Debug.LogWarning(TAG + "Soldier component not found on parents."); 
            }

            _CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<HealthBarHUDComponent>(true);
            _CachedHealthBar.SetRelativeProgress(1.0f);
        }

        private void Update()
        {
            // A slowdown coefficient below 1 marks the soldier as slowed; a value of 1 or more
            // clears the indicator.
            if(_CachedSoldier.GetSlowdownCoefficient() < 1.0f)
            {
                if(!_SlowedIndicatorEnabled)
                {
                    _CachedHealthBar.EnableIndicator(HealthBarHUDComponent.DebuffIndicators.Slow);
                }
                _SlowedIndicatorEnabled = true;
            }
            else
            {
                if(_SlowedIndicatorEnabled)
                {
                    _CachedHealthBar.DisableIndicator(HealthBarHUDComponent.DebuffIndicators.Slow);
                }
                _SlowedIndicatorEnabled = false;
            }

            // The brain is fetched every frame, and a missing brain counts as not stunned.
            SoldierBrain brain = _CachedSoldier.GetComponent<SoldierBrain>();
            if(brain != null && brain.IsStunned)
            {
                if(!_InStunIndicatorEnabled)
                {
                    _CachedHealthBar.EnableIndicator(HealthBarHUDComponent.DebuffIndicators.Stun);
                }
                _InStunIndicatorEnabled = true;
            }
            else
            {
                if(_InStunIndicatorEnabled)
                {
                    _CachedHealthBar.DisableIndicator(HealthBarHUDComponent.DebuffIndicators.Stun);
                }
                _InStunIndicatorEnabled = false;
            }

            // The cast forces float division, so 30 of 120 gives 0.25 rather than 0. The ratio is
            // then clamped to 0..1.
            _CachedHealthBar.SetRelativeProgress(Mathf.Clamp01((float)_CachedSoldier.Health / _CachedSoldier.MaxHealth));
        }
    }
}
