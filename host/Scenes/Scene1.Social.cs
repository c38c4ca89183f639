// Scene 1, social part: the social platforms' controller, the Google Play Games and Android e-mail sign-ins, their two
// selection screens (the e-mail toggles come from a placeholder prefab), and the native dialogs (the stand-in shows each
// open dialog as an object whose buttons `click` picks, e.g. `click DialogManager/Dialog1/Decide`). The cloud start signs in
// as the game does on Android, through Google Play Games (the stand-in's debug user), as the account that `--user <id>`
// names (another player on the same server); the debug platform keeps its user for the platform resolver and the social
// features tester of the base scene.
using GooglePlayGames;
using Our;
using Our.UI;
using UnityEngine;

namespace Host
{
	public static partial class Scene1
	{
		//! The debug users that the debug platform and the sign-in stand-ins sign in (the Android e-mail plugin has none).
		public const string DebugUserID = "debug-player";
		public const string PlayGamesUserID = "debug-gpgs-player";

		//! The account the start signs in: `--user <id>` on the command line, else the debug users above; another id
		//! signs in as itself on the debug platform and as "<id>-gpgs" / "<id>-fb" on the Play Games and Facebook stand-ins.
		static string User()
		{
			string[] args = System.Environment.GetCommandLineArgs();
			int at = System.Array.IndexOf(args, "--user");
			return at >= 0 && at + 1 < args.Length ? args[at + 1] : DebugUserID;
		}

		static partial void AddSocial()
		{
			string user = User();
			PlayGamesPlatform.SetDebugUser(user == DebugUserID ? PlayGamesUserID : user + "-gpgs", user == DebugUserID ? "Debug Player" : user);
			FB.SetDebugUser(user == DebugUserID ? "debug-fb-player" : user + "-fb", "debug-fb-token");
			GameObject social = SceneUtil.Create("SocialController", null, typeof(SocialController));
			SceneUtil.Set(social.GetComponent<SocialController>(), "_DebugUserID", user);
			SceneUtil.Create("GPGSController", null, typeof(GPGSController));
			SceneUtil.Create("AndroidEmailAuthController", null, typeof(AndroidEmailAuthController));
			SceneUtil.Create("DialogManager", null, typeof(DialogManager));

			SceneUtil.Create("SocialSelectorScreen", null, typeof(RectTransform), typeof(SocialSelectorScreen));
			GameObject emailScreen = SceneUtil.Create("AndroidEmailSelectionScreen", null, typeof(RectTransform));
			emailScreen.SetActive(false);
			SceneUtil.Set(emailScreen.AddComponent<AndroidEmailSelectionScreen>(), "_EmailTogglePrefab", Resources.Load<GameObject>("UI/EmailToggle"));
			emailScreen.SetActive(true);
		}
	}
}
