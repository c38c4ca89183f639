// The namespace that SpriteBirdManager.cs imports; none of its types is used by the game, so it is declared empty.
namespace Weapons
{
}
