/*
 * Shows a general purchase message box and maps its buttons to the purchase result.
 * OnStartPurchase fills the box from the asset and any override and shows it asynchronously. The
 * purchase button runs the optional confirm delegate and then finishes with true. Closing the box
 * cancels, which finishes with false.
 */
using Our.UI;
using UnityEngine.UI;

namespace Our
{
	public class GeneralPurchaseHandler : GamePurchaseHandlerBase
	{
		private const string TAG = "GeneralPurchaseHandler: ";

		public delegate void ConfirmMessageDelegate();


		private GeneralPurchaseConfiguration _MessageConfig;
		private GeneralPurchaseOverrideConfiguration _OverrrideConfig;

		private ConfirmMessageDelegate	_ConfirmMessage;

		public GeneralPurchaseHandler( GeneralPurchaseConfiguration messageConfig,
									   GeneralPurchaseOverrideConfiguration overrideConfig,
									   ConfirmMessageDelegate confimMessage,
									   OnPurchaseFinishedDelegate onPurchaseFinished ) :
			base( messageConfig, onPurchaseFinished )
		{
			_MessageConfig = messageConfig;
			_OverrrideConfig = overrideConfig;

			_ConfirmMessage = confimMessage;
		}

		protected override void OnStartPurchase()
		{
			GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();

			var displaySoftCurrency = _MessageConfig._DisplaySoftCurrency;

			config._Header = Localisation.Get().GetString( _MessageConfig._HeaderLocKey );
			config._Message = Localisation.Get().GetString( _MessageConfig._MessageLocKey );
			// A non-null override icon wins; otherwise the asset's icon is used.
			config._Icon = _OverrrideConfig._Icon ?? _MessageConfig._Icon;
			config._PurchaseButtonLabel = GetButtonLabelString();
			// The currency variant of the box is chosen only when the asset's runtime flag is set.
			config._Type = displaySoftCurrency ? GamePurchaseMessageBoxScreen.MessageType.GeneralMessageWithCurrency : GamePurchaseMessageBoxScreen.MessageType.GeneralMessage;
			// Only the soft-currency part of the missing value is filled, taken from the asset's
			// runtime field.
			config._MissingCurrency = new CurrencyValues();
			config._MissingCurrency._SoftCurrency = _MessageConfig._SoftCurrency;
			config._OnPurchaseButtonClicked = ConfirmGeneralMessage;
			config._OnClosedDelegate = CancelPurchase;

			GamePurchaseMessageBoxScreen.DisplayMessageAsync( config );
		}

		/// <summary>
		/// Label priority: the override text as given, with no localization; then the localized
		/// asset key; then null.
		/// </summary>
		private string GetButtonLabelString()
		{
			string result;

			if( !_OverrrideConfig._ButtonLabelText.IsEmptyOrNull() )
			{
				result = _OverrrideConfig._ButtonLabelText;
			}
			else if( !_MessageConfig._ButtonLabelLocKey.IsEmptyOrNull() )
			{
				result = Localisation.Get().GetString( _MessageConfig._ButtonLabelLocKey );
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// The confirm delegate runs before FinishPurchase, so its effects are in place when the
		/// finish callback fires.
		/// </summary>
		private void ConfirmGeneralMessage()
		{
			if( _ConfirmMessage != null )
			{
				_ConfirmMessage();
			}

			FinishPurchase( true );
		}
	}
}
