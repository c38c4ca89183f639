/*
 * Shows a soldier's special ability on its HUD as a class icon, a cooldown fill and a disabled
 * state. Start caches the ability UI from the anchor's prefab instance and the handler from this
 * object or its parents. It then sets the icon and subscribes to the handler's enable event, which
 * OnDestroy removes again. Update pushes the cooldown ratio every frame.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDSoldierSpecialAbility : MonoBehaviour
    {
        private const string                         TAG                       = "HUDSoldierSpecialAbility: ";

        /// <summary>
        /// Assigned in the inspector; Start logs an error when it is missing.
        /// </summary>
        [SerializeField] protected Sprite            _SpecialAbilityIcon;

        private SpecialAbilityHUDComponent           _CachedAbilityUI          = null;
        private SoldierSpecialAbilityHandler         _CachedSoldierSpecialAbility = null;

        private void Start()
        {
            _CachedAbilityUI = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<SpecialAbilityHUDComponent>(true);
            _CachedSoldierSpecialAbility = this.GetComponentOrInParents<SoldierSpecialAbilityHandler>();

            if(_CachedAbilityUI == null || _SpecialAbilityIcon == null || _CachedSoldierSpecialAbility == null) 
            {
                Debug.LogError(TAG + "Parameters are not set correctly."); 
            }

            _CachedSoldierSpecialAbility._OnSpecialAbilityEnabled += OnSpecialAbilityEnabled;
            _CachedAbilityUI.SetAbilityClassIcon(_SpecialAbilityIcon);
        }

        private void Update()
        {
            if(_CachedSoldierSpecialAbility == null)
            {
                Debug.LogWarning(TAG + "Ability component not found on parents.");
            }

            _CachedAbilityUI.SetRelativeCooldownState(GetRelativeAbilityCooldownState());
        }

        private void OnSpecialAbilityEnabled(SoldierSpecialAbilityHandler ability, bool enabled)
        {
            // The UI shows as disabled exactly when the handler reports the ability as not
            // enabled.
            _CachedAbilityUI.SetDisabled(!enabled);
        }

        private void OnDestroy()
        {
            if(_CachedSoldierSpecialAbility != null)
            {
                _CachedSoldierSpecialAbility._OnSpecialAbilityEnabled -= OnSpecialAbilityEnabled;
            }
        }

        protected float GetRelativeAbilityCooldownState()
        {
            // Remaining cooldown over total, clamped and inverted so that 1 means ready. Example:
            // 3 s left of 12 gives 1 − 0.25 = 0.75.
            return 1.0f - Mathf.Clamp01(_CachedSoldierSpecialAbility.CurrentCooldown / _CachedSoldierSpecialAbility.SpecialAbility.Cooldown);
        }
    }
}
