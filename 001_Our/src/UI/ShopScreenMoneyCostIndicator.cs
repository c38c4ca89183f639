/*
 * Shows a money cost split into whole units and two-digit cents, plus a currency symbol, each in a
 * Text found by string ID in Awake. ShopScreen reaches it through the ICostIndicator interface.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Our.UI;
using Our;

namespace Our.UI {
	[RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class ShopScreenMoneyCostIndicator : MonoBehaviour, ShopScreen.ICostIndicator {
		private const string TAG = "ShopScreenMoneyCostIndicator: ";

	//
	// Serializable data.

		[SerializeField]
		[RequiredComponentID( typeof( Text ), isOptional : true )]
		protected string _CurrencyIndicatorTextComponentID = "currency_indicator_text";

		[SerializeField]
		[RequiredComponentID( typeof( UnityEngine.UI.Text ), isOptional : true )]
		protected string _IntegralValueTextComponentID = "integral_value_text";

		[SerializeField]
		[RequiredComponentID( typeof( UnityEngine.UI.Text ), isOptional : true )]
		protected string _DecimalValueTextComponentID = "decimal_value_text";

	//
	// Private data.

		private UnityEngine.UI.Text _CurrencyIndicatorText;
		private UnityEngine.UI.Text _IntegralValueText;
		private UnityEngine.UI.Text _DecimalValueText;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if ( _NewComponentsWithID == null ) {
					// Cached after the first lookup; the component is added if the object lacks
					// it.
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID() {
			_CurrencyIndicatorText = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>( _CurrencyIndicatorTextComponentID );
			_IntegralValueText     = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>( _IntegralValueTextComponentID );
			_DecimalValueText      = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>( _DecimalValueTextComponentID );
		}

		public void SetValue( float value ) {
			// Rounding to whole cents before the integer split keeps float error out of the
			// digits: 3.07 gives 307, shown as 3 and 07; 12.5 gives 1250, shown as 12 and 50.
			int valueCents = Mathf.RoundToInt( value * 100.0f );
			_IntegralValueText.text = ( valueCents / 100 ).ToString();
			_DecimalValueText .text = "{0:00}".Format_( valueCents % 100 ); 
		}

		/// <summary>
		/// Writes without a null check, so Awake must have run and the text must be registered.
		/// </summary>
		public void SetCurrencySymbol( string currencySymbol ) {
			_CurrencyIndicatorText.text = currencySymbol;
		}

	#region Monobehaviour

		protected void Awake() {
			UpdateComponentsWithID();
		}
	#endregion

	#region ICostIndicator implementation

		/// <summary>
		/// Explicit implementation, so the interface's gameObject member returns this component's
		/// object.
		/// </summary>
		GameObject ShopScreen.ICostIndicator.gameObject {
			get { return gameObject; }
		}
	#endregion

	}
}
