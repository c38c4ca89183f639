// Scene 1, cloud part: the cloud layer (Cloud, CloudGameController, WebMessages with the message list it feeds,
// CloudRewardsController), the sign-in stages of the cloud start (GameInitalizationHandler, which switches itself off
// while the save is offline) and the popups those stages open before the base scene is there. The save stays as the
// game sets it (offline) unless the host is started with --cloud: then GameSaveController takes the cloud save, and the
// server stand-in (stubs/CloudServer) is started on 127.0.0.1 for the whole run (or a test's own is used), with the game's daily quest data (the
// quests it hands out, and a final reward of _DailyQuestsFinalRewardHC gems), and the cloud pointed at it. The host's
// server keeps its state in the data folder (cloud_server.json), so that the next --cloud start finds it.
using System;
using System.Linq;
using Gamajun.Web;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using UnityEngine;

namespace Host
{
	public static partial class Scene1
	{
		const int _DailyQuestsFinalRewardHC = 10;

		static CloudServer _CloudServer;

		//! The server stand-in the cloud save talks to: started here with --cloud; a test sets its own (null again: offline).
		public static CloudServer Server { get { return _CloudServer; } set { _CloudServer = value; } }

		static partial void AddCloud()
		{
			Cloud cloud = SceneUtil.Create("Cloud", null, typeof(Cloud)).GetComponent<Cloud>();
			if (_CloudServer != null || Environment.GetCommandLineArgs().Contains("--cloud"))
			{
				if (_CloudServer == null)
				{
					_CloudServer = new CloudServer();
					_CloudServer.KeepState(System.IO.Path.Combine(Application.persistentDataPath, "cloud_server.json"));
					_CloudServer.Start();
					_CloudServer.SetDailyQuestsData(JObject.FromObject(GameData.Get().CloudDailyQuestsData), _DailyQuestsFinalRewardHC);
					Console.WriteLine("== cloud server stand-in on 127.0.0.1:" + _CloudServer.Port);
				}
				cloud._Configuration._ServerURL = "127.0.0.1:" + _CloudServer.Port;
				SceneUtil.Set(UnityEngine.Object.FindObjectOfType<GameSaveController>(), "_UseOfflineSave", false);
			}

			SceneUtil.Create("CloudGameController", null, typeof(CloudGameController));
			// The message list keeps itself only through the object it shares with WebMessages.
			SceneUtil.Create("WebMessages", null, typeof(WebMessages), typeof(StandardWebMessagesController));
			SceneUtil.Create("CloudRewardsController", null, typeof(CloudRewardsController));
			SceneUtil.Create("GameInitalizationHandler", null, typeof(GameInitalizationHandler));

			SceneUtil.Create("WaitingPopupScreen", null, typeof(RectTransform), typeof(WaitingPopupScreen));
			SceneUtil.Create("CloudBusyPopupScreen", null, typeof(RectTransform), typeof(CloudBusyPopupScreen));
		}
	}
}
