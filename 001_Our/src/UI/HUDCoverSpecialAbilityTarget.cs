/*
 * Shows a target marker over a cover while the active special ability can target it. Update
 * compares the cover's targetable flag with the cached marker state and toggles the marker only
 * when the two differ. Pointer-up on the cover button passes this cover to the combat scene's
 * active special ability, if one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDCoverSpecialAbilityTarget : MonoBehaviour
    {
        private const string TAG = "HUDCoverSpecialAbilityTarget: ";

        /// <summary>
        /// Mirrors the marker's active state, so Update switches the marker only on a change.
        /// </summary>
        private bool _TargetEnabled = false;
        private Cover _CachedCover = null;

        protected void Start()
        {
            // The marker is hidden before any lookup, so it starts off until the cover reports
            // itself targetable.
            DisableTarget();
            // The search starts at the parent, so the cover is found on the anchored object or
            // above it.
            _CachedCover = transform.parent.GetComponentOrInParents<Cover>();

            CoverButtonHUDComponent hudComponent = HUDWorldSpaceAnchor.GetHudComponent<CoverButtonHUDComponent>(gameObject);
            if (hudComponent != null)
            {
                hudComponent.OnSoldierPointerUp += OnTargetClicked;
            }
        }
        protected void Update()
        {
            if(_CachedCover.IsTargetableByActiveAbility != _TargetEnabled)
            {
                if(_CachedCover.IsTargetableByActiveAbility == true)
                {
                    EnableTarget();
                }
                else
                {
                    DisableTarget();
                }
            }
        }
        protected void OnDestroy()
        {
            CoverButtonHUDComponent hudComponent = HUDWorldSpaceAnchor.GetHudComponent<CoverButtonHUDComponent>(gameObject);
            if (hudComponent != null)
            {
                hudComponent.OnSoldierPointerUp -= OnTargetClicked;
            }
         }

        public void DisableTarget()
        {
            UnityEngine.UI.Image image = HUDWorldSpaceAnchor.GetHudComponent<UnityEngine.UI.Image>(gameObject);
            // The image's parent object is what gets deactivated, so the whole marker group hides,
            // not only the image.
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
                sceneController.ActiveSpecialAbility.UseSpecialAbility(_CachedCover);
            }
        }
    }
}
