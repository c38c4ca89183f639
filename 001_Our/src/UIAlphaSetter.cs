using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    /// <summary>
    /// Holds a Graphic's alpha at a configured value, in edit mode as well as play mode. The value
    /// is reapplied on Awake, Start, OnEnable and after animation updates, so animating _AlphaValue
    /// drives the graphic's transparency.
    /// </summary>
    [ExecuteInEditMode]
    public class UIAlphaSetter : MonoBehaviour
    {
        private const string TAG = "UIAlphaSetter: ";

        [Tooltip("Graphic to change alpha value.")]
        [SerializeField]
        private Graphic _Graphic = null;

        [Tooltip("Alpha value to be set to graphics.")]
        [SerializeField]
        [Range(0, 1)]
        private float _AlphaValue = 1f;
    
        #region Unity events
        protected void Awake()
        {
            UpdateAlpha();
        }

        protected void Start()
        {
            UpdateAlpha();
        }

        protected void OnEnable()
        {
            UpdateAlpha();
        }

        protected void OnDidApplyAnimationProperties()
        {
            UpdateAlpha();
        }

        #endregion
    
        private void UpdateAlpha()
        {
            if (_Graphic != null)
            {
                Color currentColor = _Graphic.color;
                // Writes the color back only when the alpha actually differs, and leaves RGB
                // unchanged.
                if (!Mathf.Approximately(currentColor.a, _AlphaValue))
                {
                    currentColor.a = _AlphaValue;
                    _Graphic.color = currentColor;
                }
            }
        }
    }
}
