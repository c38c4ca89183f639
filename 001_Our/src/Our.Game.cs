// The namespace that GameLoader.cs imports; none of its types is used by the game, so it is declared empty.
namespace Our.Game
{
}
