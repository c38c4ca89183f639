// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement, ShowOptions): ads are never ready, and a show
// reports Failed at once. Only a test may make them ready (SetReadyForTests), with the result a show then reports.
// ShowResult is the game's own copy (001_Our/src/UnityEngine/Advertisements/ShowResult.cs).
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool s_Ready;
		static ShowResult s_Result = ShowResult.Failed;

		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		public static bool isShowing { get { return false; } }
		public static bool testMode { get; private set; }

		public static void Initialize(string appId, bool testMode = false)
		{
			isInitialized = true;
			Advertisement.testMode = testMode;
		}

		public static bool IsReady(string placementId) { return isInitialized && s_Ready; }

		public static void Show(string placementId) { Show(placementId, null); }
		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? s_Result : ShowResult.Failed;
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
		}

		//! For tests only: make every placement ready (or not) and choose what a show reports.
		public static void SetReadyForTests(bool ready, ShowResult result)
		{
			s_Ready = ready;
			s_Result = ready ? result : ShowResult.Failed;
		}
	}
}
