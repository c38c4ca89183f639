// The namespace that FinishLineObjective.cs imports; none of its types is used by the game, so it is declared empty.
namespace Gamajun.Audio
{
}
