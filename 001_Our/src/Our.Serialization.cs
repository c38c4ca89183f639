// The namespace that HardCurrencyPurchaseCost.cs and SoftCurrencyPurchaseCost.cs import; none of its types is used by
// the game, so it is declared empty.
namespace Our.Serialization
{
}
