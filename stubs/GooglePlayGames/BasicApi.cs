// Stand-in for the Google Play Games plugin's GooglePlayGames.BasicApi namespace: the game imports it and uses none
// of its types; this type only makes the namespace exist.
namespace GooglePlayGames.BasicApi
{
	public static class CommonStatusCodes
	{
	}
}
