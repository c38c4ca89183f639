/*
 * Animates a command-points label and its background image as a transition. The label shows the
 * amount given to StartEffect. On each UpdateTransition step, one curve value fades both graphics
 * out, stretches the object vertically and moves it upward. Awake records the resting scale and
 * keeps the component disabled. OnEnable reads the child graphics and sets the text, and OnDisable
 * puts the scale and position back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class CommandPointsEffectHUDComponent : TutorialUITransitionsBase
    {
        private const string TAG = "CommandPointsEffectHUDComponent: ";

        [SerializeField]
        [RequiredComponentID( typeof( Text ) )]
        protected string _CommandPointsTextID = "CommandPointsText";

        [SerializeField]
        [RequiredComponentID( typeof( Image ) )]
        protected string _CommandPointsBackgroundImageID = "CommandPointsBackground";

        /// <summary>
        /// Extra local Y scale added at the curve's full value: at 4, a curve value of 1 adds 4 to
        /// the original Y scale.
        /// </summary>
        [SerializeField]
        protected float _YScaleStrength = 4.0f;

        /// <summary>
        /// Upward offset of the anchored position at the curve's full value.
        /// </summary>
        [SerializeField]
        protected float _YMoveDistance = 4.0f;
        
        private int _CommandPointsAmmount;

        private Image _CachedCommandPointsBackgroundImage;
        private Text _CachedCommandPointsText;
        private Color _CurrentColor;
        private Vector3 _OriginalScale;

        private void Awake()
        {
            // The scale on wake is taken as the resting scale that OnDisable restores and that
            // UpdateTransition stretches from.
            _OriginalScale = this.transform.localScale;
            this.enabled = false;
        }

        public void StartEffect( int replenishedCommandPoints )
        {
            // Stored before RestartTransition because OnEnable writes this value into the text.
            _CommandPointsAmmount = replenishedCommandPoints;

            RestartTransition();
        }


        protected override void OnEnable()
        {
            _CachedCommandPointsText = this.GetRegisteredComponent<Text>( _CommandPointsTextID );
            // The text is set only here, so the amount must be set before the component is
            // enabled.
            _CachedCommandPointsText.text = _CommandPointsAmmount.ToString();
            _CachedCommandPointsBackgroundImage = this.GetRegisteredComponent<Image>( _CommandPointsBackgroundImageID );
            _CurrentColor = _CachedCommandPointsBackgroundImage.color;
            // Starts the background transparent; UpdateTransition sets its real alpha on the first
            // step.
            _CurrentColor.a = 0.0f;
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            transform.localScale = _OriginalScale;
            this.transform.GetRectTransform().anchoredPosition = Vector2.zero;
            base.OnDisable();
        }

        protected override void UpdateTransition()
        {

            float positionY = _MoveFunction.Evaluate( _NormalizedPosition );
            // Opacity falls as the curve rises. For example, at 0.5 both graphics are half
            // transparent, the Y scale is the original plus 2 and the anchored Y is 2, using the
            // default strengths of 4.
            float alpha = 1.0f - positionY;
            _CurrentColor.a = alpha;

            _CachedCommandPointsBackgroundImage.color = _CurrentColor;

            // Only the alpha of the text changes; it keeps its own RGB.
            _CachedCommandPointsText.color = new Color( _CachedCommandPointsText.color.r, _CachedCommandPointsText.color.g, _CachedCommandPointsText.color.b, _CurrentColor.a );

            this.transform.localScale = new Vector3( _OriginalScale.x, _OriginalScale.y + positionY * _YScaleStrength, _OriginalScale.z );

            this.transform.GetRectTransform().anchoredPosition = new Vector2( 0.0f, positionY * _YMoveDistance );
        }
    }
}
