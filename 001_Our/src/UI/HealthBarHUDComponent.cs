/*
 * Adds debuff icons to a progress bar. The slow, stun and taunt icon Images are collected in
 * Awake, indexed by the DebuffIndicators values, and hidden. Turning an indicator on or off
 * changes its active state and then lays out the debuff root's children again. Each active child
 * is placed left to right from x = 0 and keeps its own y.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using UnityEngine.UI;
namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ))]
    public class HealthBarHUDComponent : ProgressBarHUDComponent
    {
        private const string TAG = "HealthBarHUDComponent: ";
        public enum DebuffIndicators { Slow, Stun, Taunt }
        [SerializeField]
        [RequiredComponentID(typeof(Transform))]
        protected string _DebuffRootTransformID = "DebuffRootTransformID";
        [SerializeField]
        [RequiredComponentID( typeof( Image ) )]
        protected string _DebuffSlowIconID = "DebuffSlowIcon"; 
        [RequiredComponentID( typeof( Image ) )]
        [SerializeField] protected string _DebuffStunIconID = "DebuffStunIcon";
        [SerializeField]
        [RequiredComponentID( typeof( Image ) )]
        protected string _DebuffTauntIconID = "DebuffTauntIcon"; 
        /// <summary>
        /// The enum values Slow, Stun and Taunt (0, 1 and 2) are used directly as indices, so this
        /// size must equal the number of enum values.
        /// </summary>
        private Image[] _DebuffIndicators = new Image[3];
        private void Awake()
        {
            _DebuffIndicators[( int )DebuffIndicators.Slow] = this.GetRegisteredComponent<Image>( _DebuffSlowIconID );
            _DebuffIndicators[( int )DebuffIndicators.Stun] = this.GetRegisteredComponent<Image>( _DebuffStunIconID );
            _DebuffIndicators[( int )DebuffIndicators.Taunt] = this.GetRegisteredComponent<Image>( _DebuffTauntIconID );
            foreach( Image I in _DebuffIndicators )
            {
                I.gameObject.SetActive( false );
            }
        }
        public void EnableIndicator( DebuffIndicators indicator )
        {
            _DebuffIndicators[(int)indicator].gameObject.SetActive( true );
            UpdateIndicatorPositions();
        }
        public void DisableIndicator( DebuffIndicators indicator )
        {
            _DebuffIndicators[(int)indicator].gameObject.SetActive( false );
            UpdateIndicatorPositions();
        }
        /// <summary>
        /// Loops over every child of the debuff root rather than the three cached icons, so any
        /// active child takes space in the row. For example, active widths of 20 and 30 are placed
        /// at x = 0 and x = 20, and inactive children leave no gap.
        /// </summary>
        private void UpdateIndicatorPositions()
        {
            Vector2 pos = Vector2.zero;
            Transform root = this.GetRegisteredComponent<Transform>( _DebuffRootTransformID );
            for( int i = 0; i < root.childCount; i ++ )
            {
                Transform t = root.GetChild( i );
                if( t.gameObject.activeSelf )
                {
                    RectTransform r = t.GetRectTransform();
                    // Only x is recomputed; each icon keeps the y anchoring it already had.
                    pos.y = r.anchoredPosition.y;
                    r.anchoredPosition = pos;
                    pos.x += r.rect.width;
                }
            }
        }
    }
}
