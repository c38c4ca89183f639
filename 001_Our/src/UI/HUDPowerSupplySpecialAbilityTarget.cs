/*
 * Shows a target marker over a power generator while the active special ability can target it. The
 * marker switches on only when it is hidden and the generator is targetable, and off only when it
 * is shown and the generator is not. Pointer-up on the soldier button passes this generator to the
 * combat scene's active special ability, if one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDPowerSupplySpecialAbilityTarget : MonoBehaviour
    {
        private const string TAG = "HUDPowerSupplySpecialAbilityTarget: ";

        /// <summary>
        /// Mirrors the marker's active state, so Update changes the marker only on a transition.
        /// </summary>
        private bool _TargetEnabled = false;
        private PowerGeneratorBase _Supply = null;

        void Start()
        {
            // The marker starts hidden until the generator reports itself targetable.
            DisableTarget();
            // The search starts at the parent, so the generator is found on the anchored object or
            // above it.
            _Supply = transform.parent.GetComponentOrInParents<PowerGeneratorBase>();
            SoldierButtonHUDComponent hudComponent = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
            if (hudComponent != null)
            {
                hudComponent.OnSoldierPointerUp += OnTargetClicked;
            }
        }
        void Update()
        {
            if (_Supply.IsTargetableByActiveAbility)
            {
                if (!_TargetEnabled)
                {
                    EnableTarget();
                }
            } 
            else
            {
                if (_TargetEnabled)
                {
                    DisableTarget();
                }
            }
        }
        private void OnDestroy()
        {
            SoldierButtonHUDComponent hudComponent = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
            if (hudComponent != null)
            {
                hudComponent.OnSoldierPointerUp -= OnTargetClicked;
            }
        }

        public void DisableTarget()
        {
            UnityEngine.UI.Image image = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            // Deactivating the image's parent hides the whole marker group.
            image.transform.parent.gameObject.SetActive(false);
            _TargetEnabled = false;
        }
        public void EnableTarget()
        {
            UnityEngine.UI.Image image = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            image.transform.parent.gameObject.SetActive(true);
            _TargetEnabled = true;
        }

        private void OnTargetClicked(PointerEventData data)
        {
            TriggerSpecialAbility();
        }
        private void TriggerSpecialAbility()
        {
            CombatSceneController sceneController = CombatSceneController.Get();
            // A click while no special ability is active does nothing.
            if (sceneController.ActiveSpecialAbility != null)
            {
                sceneController.ActiveSpecialAbility.UseSpecialAbility(_Supply);
            }
        }
    }
}
