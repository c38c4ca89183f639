/*
 * Sells soft currency for hard currency by reusing the hard-currency flow. Before the base
 * constructor runs, the requested soft amount is capped per type at the room left under the
 * player's maximum. The hard cost is then computed from that capped amount. No execute delegate is
 * passed; instead ExecutePurchase is overridden to add the capped soft currency. The base handler
 * then spends the hard currency and finishes.
 */
using UnityEngine;
using UnityEngine.UI;

using Our.TableEditor;
using Our.UI;

namespace Our
{
	public class SoftCurrencyForHardCurrencyPurchaseHandler : HardCurrencyPurchaseHandler
	{
		private const string TAG = "SoftCurrencyForHardCurrencyPurchaseHandler: ";


		private SoftCurrency			_SoftCurrency;

		public SoftCurrencyForHardCurrencyPurchaseHandler( HardCurrencyPurchaseConfiguration purchaseConfig,
														   SoftCurrency softCurrency,
														   OnPurchaseFinishedDelegate onPurchaseFinished ) :
			base( purchaseConfig, new HardCurrencyPurchaseCost( UpdateSCAndCalcHCCost( ref softCurrency ) ),
				  null, onPurchaseFinished )
		{
			_SoftCurrency = softCurrency;
		}

		protected override bool ExecutePurchase()
		{
			// Always reports success, so the base spends the hard cost right after the soft
			// currency is added.
			GameData.Get().PlayerDataHandler.AddSoftCurrency( _SoftCurrency );
			return true;
		}

		private static int UpdateSCAndCalcHCCost( ref SoftCurrency softCurrency )
		{
			PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;

			// Room left per type. For example, max 1000 and current 800 leave 200, so a request
			// for 500 is cut to 200.
			SoftCurrency scLeftToMaxLimit = playerDataHandler.MaxSoftCurrency - playerDataHandler.CurrentSoftCurrency;

			for( int i = 0; i < SoftCurrency.Count; ++i )
			{
				SoftCurrencyType scType = (SoftCurrencyType)i;

				// Avoid overbuy of SC, and show actual amount of SC to be purchased
				softCurrency[ scType ] = Mathf.Min( softCurrency[ scType ], scLeftToMaxLimit[ scType ] );
			}

			int hcCost = playerDataHandler.CalcSoftCurrencyToHardCurrency( softCurrency );

			return hcCost;
		}
	}
}
