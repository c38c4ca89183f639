using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Our {
    /// <summary>
    /// Default handler for storing data in GameSave.
    /// NOTE: Only string, int, float and bool are allowed at this stage.
    /// NOTE: Try to use only this functions
    ///	  - SetValue(string key, string value);
    ///	  - string GetString(string key, string default);
    /// </summary>
    public class DefaultGameSaveClient : MonoBehaviour, IGameSave {
        /** Log tag. **/
        private const string TAG = "DefaultGameSave: ";

        /** Allow key caching. **/
        private bool AllowKeyCaching {
            get {
                // Caching is off, so CacheValue never stores anything. Only values loaded by
                // SetData reach _Records, so SaveGameSaveDump writes only what a dump load brought
                // in.
                return false;
            }
        }

        /** Records to be saved. **/
        private Dictionary<string, object> _Records = new Dictionary<string, object>();

        /// <summary>
        /// Reset all saved values that were set in this script to default value.
        /// </summary>
        public void ResetSavedValuesToDefault() {
            // Delete all player prefs
            PlayerPrefs.DeleteAll();
            // Reset all records
            _Records.Clear();
        }

        /// <summary>
        /// Set string to player prefs. Store record key.
        /// </summary>
        public void SetString(string key, string val) {
            CacheValue(key, val);
            PlayerPrefs.SetString(key, val);
        }

        /// <summary>
        /// Set float to player prefs. Store record key.
        /// </summary>
        public void SetFloat(string key, float val) {
            CacheValue(key, val);
            PlayerPrefs.SetFloat(key, val);
        }

        /// <summary>
        /// Sets the double.
        /// </summary>
        /// <remarks>
        /// Unity's PlayerPrefs doesn't support double values.
        /// </remarks>
        /// <param name='key'>
        /// Key.
        /// </param>
        /// <param name='val'>
        /// Value.
        /// </param>
        public void SetDouble(string key, double val) {
            CacheValue(key, val);
            // Unfortunately the default Unity's PlayerPrefs doesn't support double values!
            PlayerPrefs.SetString(key, val.ToString());
        }

        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <remarks>
        /// Unity's PlayerPrefs doesn't support long values.
        /// </remarks>
		/// <param name='key'>
		/// Key.
		/// </param>
		/// <param name='val'>
		/// Value.
		/// </param>
		public void SetInt(string key, long val) {
            CacheValue(key, val);
            // Unfortunately the default Unity's PlayerPrefs doesn't support long values!
            PlayerPrefs.SetString(key, val.ToString());
        }

        /// <summary>
        /// Get string value from player prefs.
        /// </summary>
        public string GetString(string key, string defaultVal) {
            return PlayerPrefs.GetString(key, defaultVal);
        }

        /// <summary>
        /// Get float value from player prefs.
        /// </summary>
        public float GetFloat(string key, float defaultVal) {
            return PlayerPrefs.GetFloat(key, defaultVal);
        }

        /// <summary>
        /// Gets the double.
        /// </summary>
        /// <remarks>
        /// Unity's PlayerPrefs doesn't support double values.
        /// </remarks>
        /// <returns>
        /// The double.
        /// </returns>
        /// <param name='key'>
        /// Key.
        /// </param>
        /// <param name='defaultVal'>
        /// Default value.
        /// </param>
        public double GetDouble(string key, double defaultVal) {
            // Unfortunately Unity's default PlayerPrefs class does not support
            // doubles, so we use a string conversion instead.
            if (PlayerPrefs.HasKey(key) == false) {
                return defaultVal;
            }
            // Double.Parse throws when the stored text is not a number, for example a key written
            // by SetFloat or a non-numeric string.
            return Double.Parse(PlayerPrefs.GetString(key));
        }

        /// <summary>
        /// Gets the int64.
        /// </summary>
        /// <remarks>
        /// Unity's PlayerPrefs doesn't support long values.
        /// </remarks>
        /// <returns>
        /// The int64.
        /// </returns>
        /// <param name='key'>
        /// Key.
        /// </param>
        /// <param name='defaultVal'>
        /// Default value.
        /// </param>
        public long GetInt64(string key, long defaultVal) {
            // Unfortunately Unity's default PlayerPrefs class does not support
            // long types, so we use a string conversion instead.
            if (PlayerPrefs.HasKey(key) == false) {
                return defaultVal;
            }
            // Int64.Parse throws on text that is not an integer. A key written by SetFloat or by
            // PlayerPrefs.SetInt is not stored as this text and cannot be read here.
            return Int64.Parse(PlayerPrefs.GetString(key));
        }

        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <remarks>
        /// Integers are stored as strings, see GetInt64().
        /// </remarks>
        /// <returns>
        /// The int.
        /// </returns>
        /// <param name='key'>
        /// Key.
        /// </param>
        /// <param name='defaultVal'>
        /// Default value.
        /// </param>
        public int GetInt(string key, int defaultVal) {
            // Cast truncates; a stored value above int.MaxValue wraps to a different number.
            return (int)this.GetInt64(key, defaultVal);
        }

        /// <summary>
        /// Caches the value to the dictionary
        /// Used by SaveGameSaveDump().
        /// </summary>
        /// <param name='key'>
        /// Key.
        /// </param>
        /// <param name='value'>
        /// Value.
        /// </param>
        private void CacheValue(string key, object value) {
            if (this.AllowKeyCaching) {
                // AddUnique keeps one record per key.
                _Records.AddUnique(key, value);
            }
        }

        /// <summary>
        /// Load game save dump from file.
        /// </summary>
        /// <param name="filename">File name</param>
        /// <returns>True if game save loaded</returns>
        public bool LoadGameSaveDump(string filename) {
            // We must have filename to load data
            if (string.IsNullOrEmpty(filename)) {
                return false;
            }

            // Add extension
            if (!filename.EndsWith(".json")) {
                filename += ".json";
            }

            // Get save data directory
            var saveDataDirectory = Path.Combine(Application.persistentDataPath, "SaveData/");

            // Try to read file
            string filedata = String.Empty;
            // Nothing is deleted unless the file reads and parses. ResetSavedValuesToDefault runs
            // only after FromJson succeeds, so a bad file keeps the current save intact.
            if (FileUtils.Get().ReadFile(saveDataDirectory + filename, out filedata)) {
                // Create JSON serializer
                GameSaveJSONSerializer serializer = new GameSaveJSONSerializer();

                // Try to deserialize
                if (serializer.FromJson(filedata)) {
                    // Delete all player prefs
                    ResetSavedValuesToDefault();
                    // Store data
                    SetData(serializer);

                    // Game save loaded
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Set loaded data.
        /// </summary>
        /// <param name="serializer">JSON serializer</param>
        private void SetData(GameSaveJSONSerializer serializer) {
            // Iterate through serializer data to store
            foreach (KeyValuePair<string, object> pair in serializer.Data) {
                // Add record
                _Records.AddUnique(pair.Key, pair.Value);

                // Check type
                if (pair.Value is int || pair.Value is long) {
                    // Int and long both go through SetInt, which stores text. Reading them back
                    // with GetInt or GetInt64 works.
                    SetInt(pair.Key, Convert.ToInt64(pair.Value));
                } else if (pair.Value is float) {
                    SetFloat(pair.Key, (float)pair.Value);
                } else if (pair.Value is double) {
                    SetDouble(pair.Key, (double)pair.Value);
                } else if (pair.Value is string) {
                    SetString(pair.Key, (string)pair.Value);
                } else {
                    // Other types, such as bool, are kept in _Records but are never written to
                    // PlayerPrefs.
                    Debug.LogWarning("DefaultGameSave: Data type not supported by this client! Key: " + pair.Key);
                }
            }
        }

        /// <summary>
        /// Save game to file.
        /// </summary>
        /// <returns>True if game saved without errors</returns>
        public bool SaveGameSaveDump(string filename) {
            // We must have filename too
            if (string.IsNullOrEmpty(filename)) {
                return false;
            }

            // Add extension
            if (!filename.EndsWith(".json")) {
                filename += ".json";
            }

            // Create JSON serializer
            GameSaveJSONSerializer serializer = new GameSaveJSONSerializer();

            // Iterate through records to store
            foreach (KeyValuePair<string, object> pair in _Records) {
                // Only cached records are written. With caching off, these are the values from the
                // last dump load.
                serializer.SetValue(pair.Key, pair.Value); 
            }

            // Serialize
            var filedata = serializer.ToJson();

            // Save to file
            var saveDataDirectory = Path.Combine(Application.persistentDataPath, "SaveData/");
            Log.PrintAndLog("DefaultGameSave: Creating SaveDump in " + saveDataDirectory, Color.magenta, "Application");

            // The path keeps its trailing slash so plain string joining gives saveDataDirectory
            // plus filename.
            return FileUtils.Get().WriteFile(saveDataDirectory + filename, filedata, false);
        }

        #region IGameSave implementation

        /// <summary>
        /// True if game save has key.
        /// </summary>
        public bool HasKey(string key) {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Deletes key if exist.
        /// </summary>
        public void DeleteKey(string key) {
            PlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Serialize to json.
        /// </summary>
        /// <returns><c>true</c> when serialization worked</returns>
        /// <param name="json">Result json.</param>
        public bool SerializeToJson(out string json) {
            json = string.Empty;
            // Not supported by this client; it always reports failure.
            return false;
        }

        /// <summary>
        /// Tries to serialize the json to local storage.
        /// </summary>
        /// <returns><c>true</c>, when serialize to local storage was successfully, <c>false</c> otherwise.</returns>
        /// <param name="json">Json data.</param>
        public bool SerializeToLocalStorage(string json) {
            return false;
        }
        #endregion
    }
}
