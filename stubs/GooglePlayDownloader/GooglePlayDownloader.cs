// Stand-in for the Google Play OBB downloader plugin (Android expansion files): there is no expansion storage here,
// so the downloader never starts and finds no OBB file.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }
	public static bool InitDownloader(string publicKey) { return false; }
	public static string GetExpansionFilePath() { return null; }
	public static string GetMainOBBPath(string expansionFilePath) { return null; }
	public static string GetPatchOBBPath(string expansionFilePath) { return null; }
	public static void FetchOBB() { }
	public static void DestroyDownloader() { }
}
