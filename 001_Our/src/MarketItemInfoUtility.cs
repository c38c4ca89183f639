using System;

namespace Our
{
	/// <summary>
	/// Reads a store listing in the form the analytics clients take: the price in the currency's
	/// minor unit (cents) and the currency code.
	/// </summary>
	public static class MarketItemInfoUtility
	{
		private const string TAG = "MarketItemInfoUtility: ";

		private const long _MicrosPerMinorUnit = 10000;

		//! e.g. 4.99 EUR (4990000 micros) gives 499 and "EUR".
		public static void GetItemPriceAndCurrencyCode(IAPClientInterface.MarketItemInfo marketItemInfo, out int price, out string currencyCode)
		{
			price = (int)Math.Round((double)marketItemInfo._PriceMicros / _MicrosPerMinorUnit);
			currencyCode = marketItemInfo._CurrencyCode;
		}
	}
}
