/*
 * Shows a special-ability target marker over a standard and triggers the active ability on it when
 * clicked. Start hides the marker, finds the StandardGridObject from the parent upward and
 * subscribes to the soldier button's pointer-up event; OnDestroy unsubscribes. Each frame, Update
 * compares the standard's targetable flag with _TargetEnabled. It calls EnableTarget or
 * DisableTarget only when they differ, so the icon is not reset every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Our;

namespace Our.UI
{
    [RequireComponent( typeof( HUDWorldSpaceAnchor ) )]
    public class HUDStandardSpecialAbilityTarget : MonoBehaviour
    {
        private const string TAG = "HUDStandardSpecialAbilityTarget: ";
        /// <summary>
        /// Records whether the marker is currently shown, so Update acts only on a change.
        /// </summary>
        bool _TargetEnabled = false;
        StandardGridObject _Standard;

        private void Start()
        {
            DisableTarget(); // Make sure hud component is toggled off.

            _Standard = base.transform.parent.GetComponentOrInParents<StandardGridObject>();

            SoldierButtonHUDComponent soldierHudComponent = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
            if (soldierHudComponent != null)
            {
                soldierHudComponent.OnSoldierPointerUp += OnTargetClicked;
            }
        }

        private void Update()
        {
            // The standard's targetable flag decides the wanted state; the marker methods run only
            // when that state differs from the recorded one.
            if ( _Standard.IsTargetableByActiveAbility )
            {
                if ( !_TargetEnabled )
                {
                    EnableTarget();
                }
            } else 
            {
                if ( _TargetEnabled )
                {
                    DisableTarget();
                }
            }
        }

        private void OnDestroy()
        {
            SoldierButtonHUDComponent soldierHudComponent = Our.UI.HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);
            if (soldierHudComponent != null) {
                // Removes the handler added in Start, so the soldier button stops calling into
                // this destroyed component.
                soldierHudComponent.OnSoldierPointerUp -= OnTargetClicked;
            }
        }

        public void DisableTarget()
        {
            SpecialAbilityTargetHUDComponent specialAbilityHudComponent = HUDWorldSpaceAnchor.GetHudComponent<SpecialAbilityTargetHUDComponent>( gameObject );
            specialAbilityHudComponent.SetSpecialAbilityIconEnabled( false, (Sprite)null );

            _TargetEnabled = false;
        }

        public void EnableTarget()
        {
            SpecialAbilityTargetHUDComponent specialAbilityHudComponent = HUDWorldSpaceAnchor.GetHudComponent<SpecialAbilityTargetHUDComponent>( gameObject );
            // The icon comes from the active ability's soldier GUI data through the ability
            // overload. A null active ability shows the marker with no sprite.
            specialAbilityHudComponent.SetSpecialAbilityIconEnabled( true, CombatSceneController.Get().ActiveSpecialAbility );

            _TargetEnabled = true;
        }

        void OnTargetClicked( PointerEventData data )
        {
            TriggerSpecialAbility();
        }

        private void TriggerSpecialAbility()
        {
            CombatSceneController combatSceneController = CombatSceneController.Get();
            // Clicks while no special ability is active do nothing. Otherwise the active ability
            // is used on this standard.
            if ( combatSceneController.ActiveSpecialAbility != null )
            {
                combatSceneController.ActiveSpecialAbility.UseSpecialAbility( _Standard );
            }
        }

    }
}
