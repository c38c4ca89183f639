/*
 * Runs a hard-currency purchase. Starting it either shows a confirmation box or, when the asset
 * has no dialog text, goes straight to DoHardCurrencyPurchase. That method checks the balance. If
 * it is enough, FinishHardCurrencyPurchaseSuccess executes the purchase, spends the currency and
 * finishes with true. If not, the purchase manager shows a missing-currency message and the
 * purchase is cancelled.
 */
using UnityEngine;

using Our.UI;
using UnityEngine.UI;

using ExecutePurchaseDelegate = Our.GamePurchaseManager.ExecutePurchaseDelegate;

namespace Our
{
	public class HardCurrencyPurchaseHandler : GamePurchaseHandlerBase
	{
		private const string TAG = "HardCurrencyPurchaseHandler: ";


		private HardCurrencyPurchaseConfiguration _PurchaseConfig;
		private HardCurrencyPurchaseCost _CostConfig;

		private ExecutePurchaseDelegate	_ExecutePurchase;

		private PlayerDataHandler		_PlayerDataHandler;
		
		public HardCurrencyPurchaseHandler( HardCurrencyPurchaseConfiguration purchaseConfig,
											HardCurrencyPurchaseCost costConfig,
											ExecutePurchaseDelegate executePurchase,
											OnPurchaseFinishedDelegate onPurchaseFinished ) :
			base( purchaseConfig, onPurchaseFinished )
		{
			_PurchaseConfig = purchaseConfig;
			_CostConfig = costConfig;
			_ExecutePurchase = executePurchase;

			// The player data handler is fetched once, at construction, and used for every balance
			// check and spend.
			_PlayerDataHandler = GameData.Get().PlayerDataHandler;
		}

		protected override void OnStartPurchase()
		{
			OfferHardCurrencyPurchase();
		}

		protected virtual bool ExecutePurchase()
		{
			// No delegate counts as success. Subclasses can override this to do the work
			// themselves.
			return ( _ExecutePurchase == null ) || _ExecutePurchase();
		}

		private void OfferHardCurrencyPurchase()
		{
			if( _PurchaseConfig._PurchaseNameLocKey.IsEmptyOrNull() && _PurchaseConfig._PurchaseQuestionLocKey.IsEmptyOrNull() )
			{
				DoHardCurrencyPurchase();
			}
			else
			{
				GamePurchaseMessageBoxScreen.MessageConfig config = new GamePurchaseMessageBoxScreen.MessageConfig();

				config._Header = Localisation.Get().GetString( _PurchaseConfig._PurchaseNameLocKey );
				config._Message = Localisation.Get().GetString( _PurchaseConfig._PurchaseQuestionLocKey );
				config._Icon = _PurchaseConfig._GoodIcon;
				// The purchase button shows the cost number itself rather than a localized label.
				config._PurchaseButtonLabel = _CostConfig._HardCurrencyCost.ToString();
				config._Type = GamePurchaseMessageBoxScreen.MessageType.PurchaseForHardCurrency;
				// The missing amount is computed when the box opens and passed to it as currency
				// values.
				config._MissingCurrency = new CurrencyValues( _PlayerDataHandler.CalcMissingHardCurrency( _CostConfig._HardCurrencyCost ) );
				config._OnPurchaseButtonClicked = DoHardCurrencyPurchase;
				config._OnClosedDelegate = CancelPurchase;

				GamePurchaseMessageBoxScreen.DisplayMessageAsync( config );
			}
		}

		private void DoHardCurrencyPurchase()
		{
			if( _PlayerDataHandler.CanSpendHardCurrency( _CostConfig._HardCurrencyCost ) )
			{
				FinishHardCurrencyPurchaseSuccess();
			}
			else
			{
				int missingHardCurrency = _PlayerDataHandler.CalcMissingHardCurrency( _CostConfig._HardCurrencyCost );
				Sprite icon = _PurchaseConfig._BadIcon;

				GamePurchaseManager.Get().DisplayMissingHardCurrencyMessage( missingHardCurrency, icon );

				CancelPurchase();
			}
		}

		private void FinishHardCurrencyPurchaseSuccess()
		{
			// Checks the balance again before spending. If it fails, control returns to
			// DoHardCurrencyPurchase, which shows the missing-currency message.
			if( _PlayerDataHandler.CanSpendHardCurrency( _CostConfig._HardCurrencyCost ) )
			{
				if( ExecutePurchase() )
				{
					// Currency is spent only after execution reports success. A failed execution
					// spends nothing and finishes with false.
					_PlayerDataHandler.SpendHardCurrency( _CostConfig._HardCurrencyCost, true );

					FinishPurchase( true );
				}
				else
				{
					FinishPurchase( false );
				}
			}
			else
			{
				DoHardCurrencyPurchase();
			}
		}
	}
}
