namespace Our
{
	/// <summary>
	/// An item the shop lists and sells: its name, category, price and what buying it does.
	/// </summary>
	public interface IShopItem
	{
		string ItemName { get; }
		ShopItemCategory ItemCategory { get; }
		bool IsItemNew { get; }
		int SortPriority { get; }

		float ItemCost { get; }
		ShopItemCostType ItemCostType { get; }
		//! the store's code of the item; empty for items not sold for real money.
		string SkuGameCode { get; }
		//! the question asked before buying; null or empty for the shop's default one.
		string OverridePurchaseQuestion { get; }

		bool ShouldHide();
		//! grants the item; false when it cannot be granted now.
		bool ExecutePurchase();
	}
}
