/*
 * Shows or hides a target marker icon. Both overloads set the Image's sprite and toggle the active
 * state of the Image's parent object; one takes a sprite directly and the other reads it from a
 * special ability's soldier GUI data. Awake starts the marker hidden with no sprite.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent( typeof( Image ) )]
    public class SpecialAbilityTargetHUDComponent : MonoBehaviour
    {
        private const string TAG = "SpecialAbilityTargetHUDComponent: ";

        private Image _TargetIcon;

        private void Awake()
        {
            _TargetIcon = GetComponent<Image>();

            // The cast picks the Sprite overload, since a bare null would be ambiguous between the
            // two overloads.
            SetSpecialAbilityIconEnabled( false, (Sprite)null );
        }

        public void SetSpecialAbilityIconEnabled( bool enabled, Sprite targetSpecialAbilityIcon )
        {
            _TargetIcon.sprite = targetSpecialAbilityIcon;
            _TargetIcon.transform.parent.gameObject.SetActive( enabled );
        }

        public void SetSpecialAbilityIconEnabled( bool enabled, SoldierSpecialAbilityHandler sourceAbility )
        {
            // A null ability clears the sprite instead of reading soldier data.
            if ( sourceAbility != null )
            {
                _TargetIcon.sprite = sourceAbility.Soldier.GUIData._SpecialAbilityTargetIcon;
            }
            else
            {
                _TargetIcon.sprite = null;
            }
            _TargetIcon.transform.parent.gameObject.SetActive( enabled );
        }
    }
}
