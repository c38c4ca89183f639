/*
 * Shows a target marker over a turret while the scene's active special ability can target it, and
 * applies that ability to the turret on a pointer release over its button. Start hides the marker,
 * finds the TurretBase on the parent or its ancestors, and subscribes to pointer-up, which
 * OnDestroy removes. Update compares the turret's targetable flag with the marker state and
 * toggles the marker only when they differ.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDTurretSpecialAbilityTarget : MonoBehaviour
    {
        private const string                TAG                         = "HUDTurretSpecialAbilityTarget: ";

        /// <summary>
        /// Records whether the marker is shown, so each Update changes it only on a transition.
        /// </summary>
        private bool                        _TargetEnabled              = false;
        private TurretBase                  _Turret                     = null;

        private void Start()
        {
            // Hides the marker first, so the flag and the UI agree before the first Update.
            DisableTarget();

            _Turret = transform.parent.GetComponentOrInParents<TurretBase>();

            var soldierButtonHud = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(soldierButtonHud != null)
            {
                soldierButtonHud.OnSoldierPointerUp += OnTargetClicked;
            }
        }

        private void Update()
        {
            if(_Turret.IsTargetableByActiveAbility)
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
            var image = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            // The marker is switched by toggling the parent object of the HUD Image, so the whole
            // marker group shows or hides together.
            image.transform.parent.gameObject.SetActive(false);
            _TargetEnabled = false;
        }

        public void EnableTarget()
        {
            var image = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            image.transform.parent.gameObject.SetActive(true);
            _TargetEnabled = true;
        }

        private void OnTargetClicked(UnityEngine.EventSystems.PointerEventData data)
        {
            TriggerSpecialAbility();
        }

        private void TriggerSpecialAbility()
        {
            var cameraManager = CombatSceneController.Get();
            // The release is ignored when no ability is active; otherwise the turret is passed to
            // it as the target.
            if(cameraManager.ActiveSpecialAbility != null)
            {
                cameraManager.ActiveSpecialAbility.UseSpecialAbility(_Turret);
            }
        }
    }
}
