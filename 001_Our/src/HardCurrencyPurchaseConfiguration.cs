/*
 * Holds the data for a hard-currency purchase. The Ref struct wraps a serialized ResourceReference
 * with implicit conversions to plain and typed references. The asset holds the icons for the
 * enough and not-enough cases and the localization keys for the dialog title and question.
 * CreateHandler pairs the asset with a cost, an optional execute delegate and the finish callback.
 */
using UnityEngine;
using UnityEngine.UI;

using Our.TableEditor;
using Our.UI;

using ExecutePurchaseDelegate = Our.GamePurchaseManager.ExecutePurchaseDelegate;

namespace Our
{
	[System.Serializable]
	[NestedField]
	public struct HardCurrencyPurchaseConfigurationRef
	{
		private const string TAG = "HardCurrencyPurchaseConfigurationRef: ";


		[SerializeField]
		[ResourceReference(typeof(HardCurrencyPurchaseConfiguration))]
		private ResourceReference		_ConfigRef;
		
		/// <summary>
		/// Each read converts implicitly, creating a new typed reference over _ConfigRef.
		/// </summary>
		public ObjectResourceReference< HardCurrencyPurchaseConfiguration > Ref			{ get { return this; } }

		public static implicit operator ResourceReference( HardCurrencyPurchaseConfigurationRef purchaseConfigRef )
		{
			return purchaseConfigRef._ConfigRef;
		}

		public static implicit operator ObjectResourceReference< HardCurrencyPurchaseConfiguration >( HardCurrencyPurchaseConfigurationRef purchaseConfigRef )
		{
			return new ObjectResourceReference< HardCurrencyPurchaseConfiguration >( purchaseConfigRef._ConfigRef );
		}
	}

	public class HardCurrencyPurchaseConfiguration : GamePurchaseConfigurationBase
	{
		private const string TAG = "HardCurrencyPurchaseConfiguration: ";


		/// <summary>
		/// Shown in the confirmation dialog, whatever the player's balance.
		/// </summary>
		[SerializeField]
		[Tooltip( "Icon to be displayed when user has enough Hard Currency for the purchase." )]
		public Sprite					_GoodIcon;

		/// <summary>
		/// Passed to the missing-hard-currency message when the balance check fails.
		/// </summary>
		[SerializeField]
		[Tooltip( "Icon to be displayed when user has not enough Hard Currency for the purchase." )]
		public Sprite					_BadIcon;

		/// <summary>
		/// When both this key and the question key are empty, the handler skips the dialog and
		/// tries to spend straight away.
		/// </summary>
		[SerializeField]
		[LocalisedString]
		[Tooltip( "Localization key for name of this purchase to be displayed in purchase message box's title." )]
		public string					_PurchaseNameLocKey = string.Empty;

		[SerializeField]
		[LocalisedString]
		[Tooltip( "Localization key for question to be displayed to the user in purchase message box." )]
		public string					_PurchaseQuestionLocKey = string.Empty;
		
		public HardCurrencyPurchaseHandler CreateHandler( HardCurrencyPurchaseCost costConfig,
														  ExecutePurchaseDelegate executePurchase,
														  OnPurchaseFinishedDelegate onPurchaseFinished )
		{
			return new HardCurrencyPurchaseHandler( this, costConfig, executePurchase, onPurchaseFinished );
		}
	}
}
