// The namespace that the MilitaryBaseBuildingInfo and property GUI files import; none of its types is used by the game, so it is declared empty.
namespace Our.Utils
{
}
