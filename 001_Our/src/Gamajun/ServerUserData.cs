// The namespace of the server's user data types, which WebMessageMPResult.cs imports; none of them
// is used by the game, so it is declared empty.
namespace Gamajun.ServerUserData
{
}
