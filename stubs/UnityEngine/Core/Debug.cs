// Stand-in for Unity's engine (UnityEngine.Debug): writes log lines to the console (standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }
		//! A release build unless the host is started with --debug (or a test says so); Engine.Reset makes it one again.
		public static bool isDebugBuild { get; internal set; }

		static void Write(string level, object message) { Console.Error.WriteLine(level + (message == null ? "Null" : message.ToString())); }

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
