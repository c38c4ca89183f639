// Stand-in for the Facebook Unity SDK's Facebook.MiniJSON namespace: the game imports it and uses none of its members.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
