// Stand-in for Unity's engine (UnityEngine.PlayerPrefs): kept in memory, written as JSON to
// <persistentDataPath>/PlayerPrefs.json by Save() and read back by Engine.Reset.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _Values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void ReadFile()
		{
			_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
		}

		/// <summary>
		/// Writes every key at once to this JSON file only, whereas Unity keeps prefs in each
		/// platform's own store, such as the Windows registry.
		/// </summary>
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(_Values, Formatting.Indented)); }

		public static bool HasKey(string key) { return _Values.ContainsKey(key); }
		public static void DeleteKey(string key) { _Values.Remove(key); }
		public static void DeleteAll() { _Values.Clear(); }

		public static void SetInt(string key, int value) { _Values[key] = value; }
		public static void SetFloat(string key, float value) { _Values[key] = value; }
		public static void SetString(string key, string value) { _Values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) { return _Values.TryGetValue(key, out object v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return _Values.TryGetValue(key, out object v) && (v is double || v is float) ? System.Convert.ToSingle(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return _Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}
}
