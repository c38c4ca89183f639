// The namespace that ShopItemImmediateResourceBase.cs and ShopItemRelativeSCForHC.cs import; none of its types is
// used by the game, so it is declared empty.
namespace Our.Common
{
}
