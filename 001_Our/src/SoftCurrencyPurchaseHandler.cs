using UnityEngine;
using Our.UI;

using ExecutePurchaseDelegate = Our.GamePurchaseManager.ExecutePurchaseDelegate;

namespace Our
{
	/// <summary>
	/// Buys with soft currency. When the player holds too little, offers to cover the gap with hard
	/// currency and then retries the same purchase.
	/// </summary>
	public class SoftCurrencyPurchaseHandler : GamePurchaseHandlerBase
	{
		//consts
		private const string TAG = "SoftCurrencyPurchaseHandler: ";
		
		//local
		private SoftCurrencyPurchaseConfiguration _PurchaseConfig;
		private SoftCurrencyPurchaseCost _CostConfig;
		private ExecutePurchaseDelegate _ExecutePurchase = null;
		private PlayerDataHandler _PlayerDataHandler = null;
		
		public SoftCurrency _MissingSoftCurrency;
		public int _HardCurrencyForMissingSoftCurrency = 0;
		
		//////////////////////////////
		
		public SoftCurrencyPurchaseHandler(SoftCurrencyPurchaseConfiguration purchaseConfig, SoftCurrencyPurchaseCost costConfig, ExecutePurchaseDelegate executePurchase, OnPurchaseFinishedDelegate onPurchaseFinished) : base(purchaseConfig, onPurchaseFinished)
		{
			_PurchaseConfig = purchaseConfig;
			_CostConfig = costConfig;
			
			_ExecutePurchase = executePurchase;
			
			//initalize
			_PlayerDataHandler = GameData.Get().PlayerDataHandler;
		}

		/// <summary>
		/// The cost is checked against the capacity first. A price above the maximum soft currency
		/// could never be paid, even after a top-up.
		/// </summary>
		protected override void OnStartPurchase()
		{
			//check for max currency
			if(_CostConfig._SoftCurrencyCost.IsLessOrEqual(_PlayerDataHandler.MaxSoftCurrency))
			{
				//try to start purchase
				StartSoftCurrencyPurchase();
			}
			else
			{
				//not enoug soft currency capacity!
				MessageBoxScreen.ShowMessage(Localisation.Get().GetString("CANNOT_MAKE_PURCHASE_LOW_CAPACITY"), MessageBoxScreen.MessageIconType.Warning, CancelPurchase);
			}
		}
		
		private void StartSoftCurrencyPurchase()
		{
			// The cost is checked again here because this method is reached again after the hard
			// currency top-up.
			if(_PlayerDataHandler.CanSpendSoftCurrency(_CostConfig._SoftCurrencyCost))
			{
				FinishSoftCurrencyPurchaseSuccess();
			}
			else
			{
				// Both missing values are stored on the instance because the button callback reads
				// them later, after the message box closes.
				OfferHardCurrencyInsteadOfSoftCurrencyPurchase();
			}
		}
		
		//////////////////////////////////////////////////
		//purchase step: missing soft currency           //
		//////////////////////////////////////////////////
		
		private void OfferHardCurrencyInsteadOfSoftCurrencyPurchase()
		{
			//create available hard currency purchase message configuration
			GamePurchaseMessageBoxScreen.MessageConfig msgConfig = GamePurchaseManager.Get().CreateMissingSoftCurrencyMessageConfig();
			
			//calculate missing currency
			_MissingSoftCurrency = _PlayerDataHandler.CalcMissingSoftCurrency(_CostConfig._SoftCurrencyCost);
			
			//calculate hard currency
			_HardCurrencyForMissingSoftCurrency = _PlayerDataHandler.CalcSoftCurrencyToHardCurrency(_MissingSoftCurrency);
			
			//fill it
			msgConfig._Icon = _PurchaseConfig._BadIcon;
			msgConfig._PurchaseButtonLabel = _HardCurrencyForMissingSoftCurrency.ToString();
			msgConfig._Type = GamePurchaseMessageBoxScreen.MessageType.MissingSoftCurrency;
			
			msgConfig._MissingCurrency = new CurrencyValues(_MissingSoftCurrency);
			
			msgConfig._OnPurchaseButtonClicked = PurchaseMissingSoftCurrencyForHardCurrency;
			msgConfig._OnClosedDelegate = CancelPurchase;
			
			//finally show
			GamePurchaseMessageBoxScreen.DisplayMessageAsync(msgConfig);
		}
		
		/// <summary>
		/// The hard currency balance is checked again on click because it may have changed while
		/// the message box was open.
		/// </summary>
		private void PurchaseMissingSoftCurrencyForHardCurrency()
		{
			//check if player has enough hard currency
			if(_PlayerDataHandler.CanSpendHardCurrency(_HardCurrencyForMissingSoftCurrency))
			{
				//trigger the initial soft currency purchase
				FinishPurchaseMissingSoftCurrencyForHardCurrency();
			}
			else
			{
				//player does not have enough hard currency...
				int missingHardCurrency = _PlayerDataHandler.CalcMissingHardCurrency(_HardCurrencyForMissingSoftCurrency);
				Sprite infoSprite = _PurchaseConfig._BadIcon;
				
				//show not enough hard currency message
				GamePurchaseManager.Get().DisplayMissingHardCurrencyMessage(missingHardCurrency, infoSprite);
				
				//and cancel current purchase
				CancelPurchase();
			}
		}
		
		/// <summary>
		/// Order matters: soft currency is added before hard currency is spent, then the purchase
		/// is retried. After the top-up the retry should find enough soft currency and finish.
		/// </summary>
		private void FinishPurchaseMissingSoftCurrencyForHardCurrency()
		{
			if(_PlayerDataHandler.CanSpendHardCurrency(_HardCurrencyForMissingSoftCurrency))
			{
				//insert soft currency
				_PlayerDataHandler.AddSoftCurrency(_MissingSoftCurrency);
				
				//and spend hard currency
				_PlayerDataHandler.SpendHardCurrency(_HardCurrencyForMissingSoftCurrency, true);
				
				//now try again to start the original soft currency purchase
				StartSoftCurrencyPurchase();
			}
			else
			{
				//this should normally not happen
				PurchaseMissingSoftCurrencyForHardCurrency();
			}
		}
		
		/// <summary>
		/// Soft currency is spent only after the execute delegate returns true. A null delegate
		/// counts as success. A false result finishes the purchase as failed and leaves the
		/// currency untouched.
		/// </summary>
		private void FinishSoftCurrencyPurchaseSuccess()
		{
			if(_PlayerDataHandler.CanSpendSoftCurrency(_CostConfig._SoftCurrencyCost))
			{
				//general execution block?
				if(_ExecutePurchase == null || _ExecutePurchase.Invoke())
				{
					//now really spend soft currency
					_PlayerDataHandler.SpendSoftCurrency(_CostConfig._SoftCurrencyCost);
					
					//now really finish
					FinishPurchase(true);
				}
				else
				{
					//now really finish
					FinishPurchase(false);
				}
			}
			else
			{
				//this should normally not happen, if should have been checked before
				StartSoftCurrencyPurchase();
			}
		}
	}
}
