// The namespace that SimpleSpriteAnimation.cs, SimpleUIImageAnimation.cs and SpriteBirdManager.cs import; none of its types is used by the game, so it is declared empty.
namespace Our.Cameras
{
}
