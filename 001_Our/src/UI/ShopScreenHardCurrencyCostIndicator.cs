/*
 * Cost indicator for hard-currency prices: it resolves its value text by ID in Awake and shows the
 * cost as a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class ShopScreenHardCurrencyCostIndicator : MonoBehaviour, ShopScreen.ICostIndicator
    {
        private const string TAG = "ShopScreenHardCurrencyCostIndicator: ";

        private Text _ValueText;

        private NewRequiredComponentsWithID _NewComponentsWithID;

        [SerializeField, RequiredComponentID( typeof( Text ), true )]
        protected string _ValueTextComponentID = "value_text";

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if ( _NewComponentsWithID == null )
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent< NewRequiredComponentsWithID >();
                }

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _ValueText           = NewComponentsWithID.GetRegisteredComponent< Text >( _ValueTextComponentID );
        }

        public void SetValue( float value )
        {
            // Mathf.RoundToInt rounds to the nearest integer, with halves going to the even
            // number: 12.6 shows "13" and 12.5 shows "12".
            _ValueText.text = Mathf.RoundToInt( value ).ToString();
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        /// <summary>
        /// Explicit implementation that returns the component's own GameObject, so the prefab can
        /// be instantiated through the interface.
        /// </summary>
        GameObject ShopScreen.ICostIndicator.gameObject { get { return gameObject; } }
    }
}
