/*
 * Holds the data for a general message-style purchase. The Ref struct wraps a serialized
 * ResourceReference and converts implicitly to the plain or typed reference. The override struct
 * lets a caller replace the icon or button label per use. The asset stores the icon and
 * localization keys, and CreateHandler builds a GeneralPurchaseHandler from it together with the
 * override, the confirm delegate and the finish callback.
 */
using UnityEngine;

using Our.TableEditor;
using Our.UI;

namespace Our
{
	[System.Serializable]
	[NestedField]
	public struct GeneralPurchaseConfigurationRef
	{
		private const string TAG = "GeneralPurchaseConfigurationRef: ";


		[SerializeField]
		[ResourceReference(typeof(GeneralPurchaseConfiguration))]
		private ResourceReference		_ConfigRef;

		/// <summary>
		/// Goes through the implicit conversion below, so every read builds a new typed reference
		/// around the same _ConfigRef.
		/// </summary>
		public ObjectResourceReference< GeneralPurchaseConfiguration > Ref			{ get { return this; } }

		public static implicit operator ResourceReference( GeneralPurchaseConfigurationRef purchaseConfigRef )
		{
			return purchaseConfigRef._ConfigRef;
		}

		public static implicit operator ObjectResourceReference< GeneralPurchaseConfiguration >( GeneralPurchaseConfigurationRef purchaseConfigRef )
		{
			return new ObjectResourceReference< GeneralPurchaseConfiguration >( purchaseConfigRef._ConfigRef );
		}
	}

	public struct GeneralPurchaseOverrideConfiguration
	{
		/// <summary>
		/// Default value with a null icon and label, so the handler falls back to the asset's own
		/// icon and localized label.
		/// </summary>
		public static readonly GeneralPurchaseOverrideConfiguration _Empty = new GeneralPurchaseOverrideConfiguration();


		public Sprite					_Icon;
		public string					_ButtonLabelText;

		/// <summary>
		/// Allows a plain Sprite wherever an override is expected; the label stays null, so the
		/// configured label key is still used.
		/// </summary>
		public static implicit operator GeneralPurchaseOverrideConfiguration( Sprite icon )
		{
			return new GeneralPurchaseOverrideConfiguration{ _Icon = icon };
		}
	}

	public class GeneralPurchaseConfiguration : GamePurchaseConfigurationBase
	{
		private const string TAG = "GeneralPurchaseConfiguration: ";


		[SerializeField]
		[Tooltip( "Icon for this message." )]
		public Sprite					_Icon;

		[Tooltip( "Localization key for this header." )]
		[SerializeField]
		[LocalisedString]
		public string					_HeaderLocKey = string.Empty;

		[Tooltip( "Localization key for this message." )]
		[SerializeField]
		[LocalisedString]
		public string					_MessageLocKey = string.Empty;

		/// <summary>
		/// When both this key and the override label are empty, the handler passes a null button
		/// label.
		/// </summary>
		[Tooltip( "Localization key for button label. Leave it empty to hide the button." )]
		[SerializeField]
		[LocalisedString]
		public string					_ButtonLabelLocKey = string.Empty;

		/// <summary>
		/// Runtime-only fields set by code, not saved with the asset. _DisplaySoftCurrency selects
		/// the message type that shows currency, and _SoftCurrency is copied into the box's
		/// missing-currency value.
		/// </summary>
		[System.NonSerialized]
		public bool						_DisplaySoftCurrency;
		
		[System.NonSerialized]
		public SoftCurrency				_SoftCurrency;

		public GeneralPurchaseHandler CreateHandler( GeneralPurchaseOverrideConfiguration overrideConfig,
													 GeneralPurchaseHandler.ConfirmMessageDelegate confirmMessage,
													 OnPurchaseFinishedDelegate onPurchaseFinished )
		{
			// Every call builds a fresh handler, because a handler can run only once.
			return new GeneralPurchaseHandler( this, overrideConfig, confirmMessage, onPurchaseFinished );
		}
	}
}
