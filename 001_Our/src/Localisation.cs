using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The game's texts in one language, looked up by key. Each language is an asset of its own in
	/// Resources/Localisation/, named as its CustomLanguage value; Get() gives the current one (the
	/// language chosen last, kept in PlayerPrefs, else English). A key that is missing gives the key.
	/// </summary>
	public class Localisation : ScriptableObject
	{
		#region Constant and Static Fields
		private const string TAG = "Localisation: ";

		private const string _LanguageFilesPath = "Localisation/";
		private const string _LanguageSaveKey = "Localisation/CustomLanguage";

		private static Localisation _Instance;
		#endregion


		#region Types
		[Serializable]
		private class Entry
		{
			public string _Key;
			public string _Text;
		}
		#endregion


		#region Inspector
		[SerializeField] private List<Entry> _Strings = new List<Entry>();
		#endregion


		#region Fields
		private Dictionary<string, string> _StringsByKey;
		private CustomLanguage _Language;
		#endregion


		#region Getters
		public static Localisation Get()
		{
			if (_Instance == null)
				_Instance = Load((CustomLanguage)PlayerPrefs.GetInt(_LanguageSaveKey, (int)CustomLanguage.English));

			return _Instance;
		}
		#endregion


		#region Properties
		public CustomLanguage CurrentCustomLanguage
		{
			get { return _Language; }
		}
		#endregion


		#region Public / Instance Methods
		//! Makes the language current (Get() gives it from now on) and remembers the choice.
		public void LoadLanguage(CustomLanguage language)
		{
			_Instance = Load(language);
			PlayerPrefs.SetInt(_LanguageSaveKey, (int)language);
			PlayerPrefs.Save();
		}


		//! The text as written in the language file.
		public string GetRawString(string key)
		{
			string text;
			if (key != null && _StringsByKey.TryGetValue(key, out text))
				return text;

			return key;
		}


		//! The text with the arguments put in its {0}, {1}, ...
		public string GetString(string key, params object[] args)
		{
			return GetRawString(key).Format_(args);
		}
		#endregion


		#region Private / Instance Methods
		private static Localisation Load(CustomLanguage language)
		{
			Localisation localisation = Resources.Load<Localisation>(_LanguageFilesPath + language);
			localisation._Language = language;
			localisation._StringsByKey = new Dictionary<string, string>();

			for (int i = 0; i < localisation._Strings.Count; i++)
				localisation._StringsByKey[localisation._Strings[i]._Key] = localisation._Strings[i]._Text;

			if (localisation._StringsByKey.Count == 0)
				Debug.LogError(TAG + "No texts found for language " + language + "!");

			return localisation;
		}
		#endregion
	}
}
