// The start: does Unity's part for the game. Sets the folders, registers the scene builders, loads scene 0 and runs
// frames until the base scene is reached, then reads commands on standard input. With --debug it is a development
// build (Debug.isDebugBuild): the scenes switch their debug menu and testers on.
//   click <path of a GameObject>   a pointer click (Button.onClick / IPointerClickHandler), then half a second of frames
//   click gui:<text>               presses the IMGUI button or toggle of that text on the next OnGUI pass, then half a second of frames
//   drag <path> <x> <y>            a drag from where the object is on the screen (a UI object's middle) to the screen point
//                                  (pixels of the 1024 x 768 screen from its bottom left) over a few frames, released there
//                                  after a frame, then half a second of frames
//   type <path> <text>             sets the text of the object's InputField as typing does (its onValueChanged), then
//                                  half a second of frames
//   wait <seconds>                 runs frames for that many seconds of real time (also while the game is paused)
//   show                           prints the active objects with their texts, then what the last OnGUI pass drew
//   focus off | focus on           the app is left / comes back (OnApplicationFocus, OnApplicationPause), then half a second of frames
//   quit                           the app is left, as a phone's player leaves it (focus off: the game writes its cloud
//                                  save), and after a second of frames it ends (PlayerPrefs are written, as Unity does on quit)
// A path is that of GameObject.Find (active objects only; a leading / starts at a root); a segment `name[n]` names the
// n-th (from 1) of the active same-named siblings, e.g. `UIRoot/GameplayScreen/SpawnButton[2]` (as the first segment:
// the n-th active object of that name).
// Options: --cloud (the cloud save against the server stand-in, its state kept in host/data/cloud_server.json),
// --user <id> (the account the cloud start signs in; another id is another player on the same server).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		const float _StartTimeLimit = 120f;

		public static int Main(string[] args)
		{
			string data = Directory.Exists("host") ? Path.GetFullPath(Path.Combine("host", "data")) : Path.Combine(Path.GetTempPath(), "game-host-data");
			Directory.CreateDirectory(data);
			Engine.Reset(data, Path.Combine(AppContext.BaseDirectory, "Resources"));
			Debug.isDebugBuild = args.Contains("--debug");
			RegisterScenes();

			SceneManager.LoadScene(0);
			while (Application.loadedLevelName != BaseScene.Name && !Application.IsQuitting && Time.time < _StartTimeLimit) RealTimeFrame();
			bool reached = Application.loadedLevelName == BaseScene.Name || Application.IsQuitting;
			Console.WriteLine(reached ? "== scene '" + Application.loadedLevelName + "' reached at " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s"
				: "== base scene not reached within " + _StartTimeLimit + " s; active scene: '" + Application.loadedLevelName + "'");
			Engine.Step();	// the base scene's first frame has run Start on every screen's parts; closed screens are hidden from now on
			Show();

			string line;
			while (!Application.IsQuitting && (line = Console.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(new[] { ' ' }, 2);
				string arg = parts.Length > 1 ? parts[1].Trim() : "";
				switch (parts[0])
				{
					case "click" when arg.StartsWith("gui:"):
						if (!Engine.ClickGui(arg.Substring(4))) Console.WriteLine("no drawn button or toggle '" + arg.Substring(4) + "'");
						else Engine.Run(0.5f);
						break;
					case "click":
						GameObject target = Find(arg);
						if (target == null) Console.WriteLine("no active object '" + arg + "'");
						else { Engine.Click(target); Engine.Run(0.5f); }
						break;
					case "drag":
						string[] dragArgs = arg.Split(' ');
						GameObject dragged = dragArgs.Length >= 3 ? Find(string.Join(" ", dragArgs.Take(dragArgs.Length - 2))) : null;
						if (dragged == null) { Console.WriteLine("no active object '" + arg + "'"); break; }
						Engine.Drag(dragged, new Vector2(float.Parse(dragArgs[dragArgs.Length - 2], CultureInfo.InvariantCulture), float.Parse(dragArgs[dragArgs.Length - 1], CultureInfo.InvariantCulture)));
						Engine.Run(0.5f);
						break;
					case "type":
						string[] typeArgs = arg.Split(new[] { ' ' }, 2);
						InputField field = Find(typeArgs[0])?.GetComponent<InputField>();
						if (field == null) { Console.WriteLine("no active input field '" + typeArgs[0] + "'"); break; }
						field.text = typeArgs.Length > 1 ? typeArgs[1] : "";
						Engine.Run(0.5f);
						break;
					case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
					case "show": Show(); break;
					case "focus": Engine.SetApplicationFocus(arg != "off"); Engine.Run(0.5f); break;
					case "quit": Engine.SetApplicationFocus(false); Wait(1f); Application.Quit(); break;
					case "": break;
					default: Console.WriteLine("commands: click <path>, drag <path> <x> <y>, type <path> <text>, wait <seconds>, show, focus off|on, quit"); break;
				}
			}
			PlayerPrefs.Save();
			Engine.Reset(data);	// destroys the objects, so that the cloud library's worker thread ends
			return 0;
		}

		//! One builder per scene that the game loads (the tests load the scenes through these too).
		public static void RegisterScenes()
		{
			Engine.RegisterScene(0, "game_loader", Scene0.Build);
			Engine.RegisterScene(1, "app_root", Scene1.Build);
			Engine.RegisterScene(2, BaseScene.Name, BaseScene.Build);
			Engine.RegisterScene(3, MissionScene.Name, MissionScene.Build);
			Engine.RegisterScene(4, MissionScene.MultiplayerName, MissionScene.BuildMultiplayer);
		}

		//! The active object at the path (see the header): each segment picks among the active children of the objects
		//! the segments before it found, all of them or the n-th of `name[n]`; the first object found.
		static GameObject Find(string path)
		{
			IEnumerable<Transform> found = path.StartsWith("/") ? Engine.Roots() : Engine.SceneObjects().Select(g => g.transform);
			string[] parts = path.TrimStart('/').Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				Match segment = Regex.Match(parts[i], @"^(.*)\[(\d+)\]$");
				string name = segment.Success ? segment.Groups[1].Value : parts[i];
				Func<IEnumerable<Transform>, IEnumerable<Transform>> pick = named => segment.Success ? named.Skip(int.Parse(segment.Groups[2].Value) - 1).Take(1) : named;
				found = i == 0 ? pick(found.Where(t => t.name == name && t.gameObject.activeInHierarchy))
					: found.SelectMany(parent => pick(parent.Cast<Transform>().Where(t => t.name == name && t.gameObject.activeInHierarchy)));
			}
			return found.FirstOrDefault()?.gameObject;
		}

		//! Frames for that many seconds on unscaled time, which a pause (Time.timeScale 0) does not stop.
		static void Wait(float seconds)
		{
			for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end; ) RealTimeFrame();
		}

		//! A frame paced to real time, so that the game's worker threads, the server's replies and the game's timers, which
		//! read the clock, keep up.
		static void RealTimeFrame()
		{
			Engine.Step();
			System.Threading.Thread.Sleep(33);
		}

		//! The active objects as a tree, each with the text it shows.
		static void Show()
		{
			Console.WriteLine("== screen (scene '" + Application.loadedLevelName + "', " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s)");
			foreach (Transform root in Engine.Roots()) Show(root, 0);
			foreach (string drawn in Engine.GuiDrawn()) Console.WriteLine("gui " + drawn);
		}

		static void Show(Transform t, int depth)
		{
			if (!t.gameObject.activeInHierarchy) return;
			string text = string.Join(" | ", t.GetComponents<Text>().Where(x => x.enabled && !string.IsNullOrEmpty(x.text)).Select(x => "\"" + x.text.Replace("\n", "\\n") + "\""));
			string button = t.GetComponent<Button>() != null ? " [button]" : "";
			Console.WriteLine(new string(' ', depth * 2) + t.name + button + (text.Length > 0 ? ": " + text : ""));
			foreach (Transform child in t) Show(child, depth + 1);
		}
	}
}
