namespace Our
{
	/// <summary>
	/// What a shop item is paid with: the game's hard currency, or real money through the store.
	/// </summary>
	public enum ShopItemCostType
	{
		HardCurrency,
		RealMoney,
	}
}
