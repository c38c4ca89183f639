/*
 * Shows a target marker over a soldier while the scene's active special ability can target it, and
 * applies that ability to the soldier on a pointer release over its button. Update compares the
 * soldier's targetable flag with the marker state and toggles the marker only when they differ.
 * The pointer-up handler, subscribed in Start and removed in OnDestroy, calls UseSpecialAbility on
 * the active ability with this soldier, and does nothing when no ability is active.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDSoldierSpecialAbilityTarget : MonoBehaviour
    {
        private const string                TAG                         = "HUDSoldierSpecialAbilityTarget: ";

        /// <summary>
        /// Mirrors whether the marker is shown, so Update toggles it only on a change.
        /// </summary>
        private bool                        _TargetEnabled              = false;
        private SoldierSpecialAbilityHandler _CachedSpecialAbility       = null;

        private void Start()
        {
            // Hides the marker first, so the flag and the UI agree before the first Update.
            DisableTarget();

            _CachedSpecialAbility = transform.parent.GetComponentOrInParents<SoldierSpecialAbilityHandler>();

            var soldierButtonHud = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(soldierButtonHud != null)
            {
                soldierButtonHud.OnSoldierPointerUp += OnTargetClicked;
            }
        }

        private void Update()
        {
            if(_CachedSpecialAbility.Soldier.IsTargetableByActiveAbility)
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
            // The marker is hidden by deactivating the parent object of the HUD Image, not just
            // the Image.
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
            // The click is used only while some ability is active; the soldier itself is passed as
            // the target.
            if(cameraManager.ActiveSpecialAbility != null)
            {
                cameraManager.ActiveSpecialAbility.UseSpecialAbility(_CachedSpecialAbility.Soldier);
            }
        }
    }
}
