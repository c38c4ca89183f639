namespace Our
{
	/// <summary>
	/// What the store's client side hands back to the game: how a purchase ended and the store's
	/// listing of an item.
	/// </summary>
	public interface IAPClientInterface
	{
		public enum PurchaseProcessResult
		{
			Purchased,
			Cancelled,
			Failed,
		}

		/// <summary>
		/// The store's listing of an item: its price in millionths of the currency unit and the
		/// currency's ISO code.
		/// </summary>
		public class MarketItemInfo
		{
			public string _ProductID;
			public long _PriceMicros;
			public string _CurrencyCode;
		}
	}
}
