/*
 * Base class for status bar currency displays. In Awake it resolves a value indicator and an icon
 * parent transform from the attached component registry, using configurable ids, and caches them.
 * Subclasses fill the indicator in Start, which runs after this Awake, so the reference is ready
 * by then.
 */
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class PlayerStatusBarCurrencyIndicatorBase : MonoBehaviour
    {
        private const string TAG = "PlayerStatusBarCurrencyIndicatorBase: ";

        /// <summary>
        /// Null when no component is registered under the configured id; subclasses check for null
        /// before using it.
        /// </summary>
        public StatusBarIntegerValueIndicatorUI CurrencyValueIndicator { get; private set; }
        [RequiredComponentIDAttribute(typeof(StatusBarIntegerValueIndicatorUI), true)]
        [SerializeField]
        protected string _CurrencyValueIndicatorComponentID = "currency_value_indicator";
        private Transform _CurrencyIconParent;
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        protected string _CurrencyIconParentComponentID = "currency_icon_parent";

        private NewRequiredComponentsWithID _NewComponentsWithID;
        /// <summary>
        /// The registry is created lazily; GetOrAddComponent adds the component if it is not
        /// already on the object.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        private void UpdateComponentsWithID()
        {
            CurrencyValueIndicator = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_CurrencyValueIndicatorComponentID);
            // The icon parent is resolved only here and is exposed through GetCurrencyIconParent.
            _CurrencyIconParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_CurrencyIconParentComponentID);
        }

        /// <summary>
        /// Returns null until Awake has run, or when the id is not registered.
        /// </summary>
        public Transform GetCurrencyIconParent()
        {
            return _CurrencyIconParent;
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }
    }
}
