/*
 * Holds the data for a soft-currency purchase. The Ref struct wraps a serialized ResourceReference
 * with implicit conversions to plain and typed references. The asset supplies the icon for the
 * not-enough-currency message box. CreateHandler builds a SoftCurrencyPurchaseHandler from the
 * asset, a soft-currency cost, an optional execute delegate and the finish callback.
 */
using UnityEngine;
using UnityEngine.UI;

using ExecutePurchaseDelegate = Our.GamePurchaseManager.ExecutePurchaseDelegate;

namespace Our
{
	[System.Serializable]
	[NestedField]
	public struct SoftCurrencyPurchaseConfigurationRef
	{
		private const string TAG = "SoftCurrencyPurchaseConfigurationRef: ";


		[SerializeField]
		[ResourceReference(typeof(SoftCurrencyPurchaseConfiguration))]
		private ResourceReference		_ConfigRef;

		/// <summary>
		/// Each read goes through the implicit conversion and wraps _ConfigRef in a new typed
		/// reference.
		/// </summary>
		public ObjectResourceReference< SoftCurrencyPurchaseConfiguration > Ref			{ get { return this; } }

		public static implicit operator ResourceReference( SoftCurrencyPurchaseConfigurationRef purchaseConfigRef )
		{
			return purchaseConfigRef._ConfigRef;
		}

		public static implicit operator ObjectResourceReference< SoftCurrencyPurchaseConfiguration >( SoftCurrencyPurchaseConfigurationRef purchaseConfigRef )
		{
			return new ObjectResourceReference< SoftCurrencyPurchaseConfiguration >( purchaseConfigRef._ConfigRef );
		}
	}

	public class SoftCurrencyPurchaseConfiguration : GamePurchaseConfigurationBase
	{
		private const string TAG = "SoftCurrencyPurchaseConfiguration: ";


		[SerializeField]
		[Tooltip( "Icon for message box indicating that user doesn't have enough currency." )]
		public Sprite					_BadIcon;

		public SoftCurrencyPurchaseHandler CreateHandler( SoftCurrencyPurchaseCost costConfig,
														  ExecutePurchaseDelegate executePurchase,
														  OnPurchaseFinishedDelegate onPurchaseFinished )
		{
			// A new handler per call, since each handler runs a single purchase.
			return new SoftCurrencyPurchaseHandler( this, costConfig, executePurchase, onPurchaseFinished );
		}
	}
}
