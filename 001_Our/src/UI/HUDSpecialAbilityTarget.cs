/*
 * Shows a target marker over any object implementing ISpecialAbilityTarget while the scene's
 * active special ability can target it. Releasing the pointer over the button applies that ability
 * to the object. Start hides the marker, finds the target and subscribes to pointer-up, which
 * OnDestroy removes. Update toggles the marker only when the target's targetable flag differs from
 * the current marker state.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDSpecialAbilityTarget : MonoBehaviour
    {
        private const string TAG = "HUDSpecialAbilityTarget: ";

        /// <summary>
        /// Tracks whether the marker is shown, so it is toggled only on a change.
        /// </summary>
        private bool _TargetEnabled = false;
        private ISpecialAbilityTarget _Target = null;

        private void Start()
        {
            DisableTarget();

            // GetComponentInParent starts at the parent transform itself and returns the first
            // ISpecialAbilityTarget found going upward.
            _Target = transform.parent.GetComponentInParent<ISpecialAbilityTarget>();

            var soldierButtonHud = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(soldierButtonHud != null)
            {
                soldierButtonHud.OnSoldierPointerUp += OnTargetClicked;
            }
        }

        private void Update()
        {
            if(_Target.IsTargetableByActiveAbility)
            {
                if(!_TargetEnabled)
                {
                    EnableTarget();
                }
            }
            else
            {
                if(_TargetEnabled)
                {
                    DisableTarget();
                }
            }
        }

        private void OnDestroy()
        {
            var soldierButtonHud = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(soldierButtonHud != null)
            {
                soldierButtonHud.OnSoldierPointerUp -= OnTargetClicked;
            }
        }

        public void DisableTarget()
        {
            var hudImage = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            // The marker is hidden by deactivating the parent of the HUD Image, which takes its
            // siblings with it.
            hudImage.transform.parent.gameObject.SetActive(false);
            _TargetEnabled = false;
        }

        public void EnableTarget()
        {
            var hudImage = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            hudImage.transform.parent.gameObject.SetActive(true);
            _TargetEnabled = true;
        }

        private void OnTargetClicked(UnityEngine.EventSystems.PointerEventData data)
        {
            TriggerSpecialAbility();
        }

        private void TriggerSpecialAbility()
        {
            var cameraManager = CombatSceneController.Get();
            if(cameraManager.ActiveSpecialAbility != null)
            {
                // The interface reference found in Start is handed to the active ability; with no
                // active ability the release has no effect.
                cameraManager.ActiveSpecialAbility.UseSpecialAbility(_Target);
            }
        }
    }
}
