// The namespace that DestroyGateObjective.cs, FinishLineObjective.cs and MilitaryBaseDelegates.cs import; none of its
// types is used by the game, so it is declared empty.
namespace Gamajun.Utility
{
}
