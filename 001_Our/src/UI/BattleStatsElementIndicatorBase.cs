/*
 * Abstract indicator that subclasses specialise by data handler type. CanIndicate says whether a
 * handler fits, and Indicate shows it by calling Initialize with an icon and a usage count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    // Used as the indicator element in the battle stats "required" section
    public abstract class BattleStatsElementIndicatorBase : MonoBehaviour
    {
        private const string TAG = "BattleStatsElementIndicatorBase: ";
        
        [SerializeField]
        private UIComponents _UIComponents = new UIComponents();

        [SerializeField]
        private string _UsageCountFormat = "{0}";

        [Serializable]
        private struct UIComponents
        {
            public Image _IconImage;
            public Text _UsageCountText;
        }

        public abstract bool CanIndicate(object dataHandler);

        public abstract void Indicate(object dataHandler, int usageCount);

        /// <summary>
        /// Both UI parts are optional: a null image skips the async icon load and a null text skips
        /// the count. The count is written through _UsageCountFormat, which is "{0}" by default.
        /// </summary>
        protected void Initialize(SpriteReference icon, int usageCount)
        {
            if (_UIComponents._IconImage != null)
                icon.LoadAsyncToImage(_UIComponents._IconImage);
            if (_UIComponents._UsageCountText != null)
                _UIComponents._UsageCountText.text = _UsageCountFormat.Format_(usageCount);
        }
    }
}
