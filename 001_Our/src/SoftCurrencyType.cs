namespace Our
{
	/// <summary>
	/// The soft currencies, in the order SoftCurrency indexes and saves them.
	/// </summary>
	public enum SoftCurrencyType
	{
		Coins,
		Resources,
	}
}
