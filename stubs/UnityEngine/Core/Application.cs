// Stand-in for Unity's engine (UnityEngine.Application): a desktop player; folders set by Engine.Reset; OpenURL prints.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0.0"; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static string persistentDataPath { get { if (Engine._PersistentDataPath == null) Engine.Reset(); return Engine._PersistentDataPath; } }
		public static string dataPath { get { return Path.GetDirectoryName(Engine._ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources")); } }
		public static string loadedLevelName { get { return Engine._ActiveSceneName; } }

		public static void LoadLevel(int index) { Engine.StartSceneLoad(index, null, false); }
		public static void LoadLevel(string name) { Engine.StartSceneLoad(0, name, false); }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		//! As Unity does before a player quits, every behaviour gets OnApplicationQuit (before the objects are destroyed).
		public static void Quit() { Console.WriteLine("Application.Quit"); IsQuitting = true; Engine.SendToAll("OnApplicationQuit"); PlayerPrefs.Save(); }

		//! Set by Quit() (cleared by Engine.Reset); the host stops its frame loop.
		internal static bool IsQuitting;
	}
}
