/*
 * Drives a progress bar from a relative value, usually between 0 and 1. In AnimateScale mode it
 * scales the bar object's X. In AnimateHorizontalFill mode it sets a filled Image's fillAmount. It
 * can also tint the bar from green through yellow to red. SetRelativeProgress sets the target and
 * forces one update. Update then moves the shown value toward the target at _BarTransitionSpeed
 * per unscaled second until the two are within 0.02.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class ProgressBarHUDComponent : MonoBehaviour
    {
        private const string TAG = "ProgressBarHUDComponent: ";

        protected enum ProgressBarMode { AnimateScale, AnimateHorizontalFill };

        [SerializeField]
        protected bool _UseProgressColoring = false;

        [SerializeField]
        protected ProgressBarMode _Mode = ProgressBarMode.AnimateScale;

        [SerializeField]
        protected GameObject _ProgressBarVisObject;

        /// <summary>
        /// Progress units per second of unscaled time. It has no effect while _InstantTransition is
        /// true, because the shown value jumps straight to the target.
        /// </summary>
        [SerializeField]
        protected float _BarTransitionSpeed = 1.0f;

        [SerializeField]
        protected bool _InstantTransition = true;

        private float _CurrentRelativeProgress = 1.0f;
        private float _DesiredRelativeProgress = 1.0f;

        /// <summary>
        /// The bar's X scale at the first cache is treated as full progress (1).
        /// </summary>
        private float _MaximumScale = 1.0f;
        private bool _MaximumScaleCached = false;

        private void Start()
        {
            CacheMaximumScale();
        }

        /// <summary>
        /// Runs from Start and from every update, so a SetRelativeProgress call made before Start
        /// still caches the scale first. The flag makes sure only the first X scale is kept.
        /// </summary>
        private void CacheMaximumScale()
        {
            // cache out the maximum scale value we can use to adjust the progress bar value
            if( _Mode == ProgressBarMode.AnimateScale && !_MaximumScaleCached )
            {
                _MaximumScaleCached = true;
                _MaximumScale = _ProgressBarVisObject.transform.localScale.x;
            }
        }

        private void Update()
        {
            UpdateProgressBar( false );
        }

        public void SetColor( Color c )
        {
         
            Image[] images = this.GetComponentsInChildren<Image>();
            foreach( Image I in images )
            {
                I.color = c;
            }
        }

        public void SetRelativeProgress( float progress )
        {
            _DesiredRelativeProgress = progress;
            if( _InstantTransition )
            {
                _CurrentRelativeProgress = _DesiredRelativeProgress;
            }
            UpdateProgressBar( true );
        }

        private void UpdateProgressBar( bool forced )
        {
            CacheMaximumScale();
            Image img = _ProgressBarVisObject.GetComponent<Image>();


            // Unforced updates stop once the shown value is within 0.02 of the target.
            if( forced == false && Mathf.Abs( _CurrentRelativeProgress - _DesiredRelativeProgress ) < 0.02f )
            {
                return;
            }

            float distanceToGo = _DesiredRelativeProgress - _CurrentRelativeProgress;

            var absDistanceToGo = Mathf.Abs( distanceToGo );
            // This equals the smaller of the remaining distance and one frame's step, so the bar
            // never overshoots. For example, a remaining 0.5 at speed 1 with a 0.02 s frame moves
            // 0.02, and a remaining 0.01 moves 0.01.
            var deltaTransitionDistance = absDistanceToGo - Mathf.Max( ( absDistanceToGo - Time.unscaledDeltaTime * _BarTransitionSpeed ), 0.0f );

            _CurrentRelativeProgress += Mathf.Sign( distanceToGo ) * deltaTransitionDistance;

            if( _Mode == ProgressBarMode.AnimateScale )
            {
                Vector3 scale = _ProgressBarVisObject.transform.localScale;
                scale.x = _CurrentRelativeProgress * _MaximumScale;
                _ProgressBarVisObject.transform.localScale = scale;
            }
            else if( _Mode == ProgressBarMode.AnimateHorizontalFill )
            {
                // Fill mode needs an Image whose type is not Simple for fillAmount to apply.
                // Otherwise it warns and returns before the coloring step.
                if( img == null || img.type == Image.Type.Simple )
                {
                    Debug.LogWarning( TAG + "Can't animate HEALTH BAR component, destination object is not set-up correctly." );
                    return;
                }

                img.fillAmount = _CurrentRelativeProgress;
            }

            // also, adjust the overall color
            if( img != null && _UseProgressColoring )
            {
                // Blends green to yellow as progress falls from 1 to 0.5, then yellow to red from
                // 0.5 to 0. For example, 1 gives green, 0.75 gives halfway between green and
                // yellow, 0.5 gives yellow and 0 gives red.
                float mix1 = Mathf.Min( ( 1.0f - _CurrentRelativeProgress ) * 2.0f, 1.0f );
                float mix2 = Mathf.Clamp01( ( 1.0f - _CurrentRelativeProgress ) * 2.0f - 1.0f );
                Color c = Color.Lerp( Color.green, Color.Lerp( Color.yellow, Color.red, mix2 ), mix1 );
                img.color = c;
            }
        }
    }
}
