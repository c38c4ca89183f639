namespace Our
{
	/// <summary>
	/// The shop's item categories; each category button shows the items of one of them.
	/// </summary>
	public enum ShopItemCategory
	{
		Resources,
	}
}
