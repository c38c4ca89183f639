/*
 * Keeps one persistent save controller that forwards every key-value read and write to a backing
 * save component chosen at startup, either a local client or the cloud client. Awake registers the
 * singleton, builds the backing save, creates the autosave timer and hooks the app's background
 * event. Update drives that timer, which calls SerializeToCloudStorage every 180 seconds while it
 * runs. Cloud writes pass through this controller, which drops them unless
 * SetWriteToCloudStorageEnabled(true) was called and no earlier write is still pending.
 * DataContainer is a string-keyed dictionary whose typed getters convert whatever object was
 * stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RaldaroUtil;
using Our.UI;

namespace Our
{
	public class GameSaveController : MonoBehaviour, ICloudGameSave
	{
		private const string TAG = "GameSaveController: ";

		/// <summary>
		/// Set by the first Awake; Get returns null until then, and the cloud client's local read
		/// and write call Get().SaveEncodeKey without a check.
		/// </summary>
		private static GameSaveController _Instance;

		[SerializeField]
		protected string _SaveEncodeKey;

		[Tooltip("Check this option to use default DEBUG save, data will be stored localy.")]
		[SerializeField]
		protected bool _UseOfflineSave = true;

		[Tooltip("Offline:Whether to restore game state from external save dump file.")]
		[SerializeField]
		protected bool _LoadSaveDump = false;

		[Tooltip("Offline:Check this option to RESET ALL SAVE data to default every time you run the game.")]
		[SerializeField]
		protected bool _CleanSave = true;

		[Tooltip("Filename of JSON file for storing/loading of save gata.")]
		[Header("Saved DIR: TakeCoverRoot/JSONSaveData/")]
		[SerializeField]
		protected string _SaveFilename = "savedump";

		/// <summary>
		/// Null until InstantiateGameSave runs in Awake; every get and set wrapper below
		/// dereferences it without a check.
		/// </summary>
		protected IGameSave _CurrentGameSave;

		private SaveTimer _SaveTimer;
		/// <summary>
		/// Off by default, so no cloud write and no unforced local write leaves this class until
		/// SetWriteToCloudStorageEnabled(true) is called.
		/// </summary>
		private bool _WriteToCloudEnabled;
		/// <summary>
		/// Set when a cloud write is handed on and cleared in that write's callback, so a second
		/// write issued meanwhile is dropped with a warning.
		/// </summary>
		private bool _WriteToCloudInProgress;

		public static GameSaveController Get()
		{
			return _Instance;
		}

		public string SaveEncodeKey {
			get {
				return  _SaveEncodeKey;
			}
		}

		public bool IsGameSaveReady
		{
			get
			{
				return _CurrentGameSave != null;
			}
		}

		public bool UseOfflineSave
		{
			get
			{
				return _UseOfflineSave;
			}
		}

		void Awake()
		{
			// A second controller in a later scene is destroyed before it can create another
			// backing save, timer or background handler; the return stops the rest of Awake for
			// it.
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate.");
				DestroyImmediate(gameObject);
				return;
			}

			// The backing save is created before the timer, since every timed save goes through
			// _CurrentGameSave.
			InstantiateGameSave();

			_SaveTimer = new SaveTimer(OnSaveTimerWantsToSave);

			// App must already be available during this Awake.
			App.Get().OnAppEnterBackground += OnApplicationGoingToBackground;
		}

		void InstantiateGameSave()
		{
			_CleanSave = false;
			_LoadSaveDump = false;
			_UseOfflineSave |= _LoadSaveDump||_CleanSave;

			// The offline path adds a local client and initializes game data at once; the cloud
			// path only adds the cloud client and leaves loading to later ReadFromCloudStorage and
			// Deserialize calls.
			if (_UseOfflineSave)
			{
				_CurrentGameSave = gameObject.AddComponent<DefaultGameSaveClient>();

				if (_LoadSaveDump)
				{
					ResetSavedValuesToDefault();

					// Load save dump 
					LoadGameSaveDump(_SaveFilename);
				}
				else if (_CleanSave == true)
				{
					ResetSavedValuesToDefault();
				}

				GameData.Get().InitializeGameData();
			}
			else
			{
				_CurrentGameSave = gameObject.AddComponent<QuanolixCloudGameSaveClient>();
			}
		}

		void Update()
		{
			// Runs every frame; the timer returns at once when it is not started.
			_SaveTimer.Update ();
		}

		public void ResetSavedValuesToDefault()
		{
			_CurrentGameSave.ResetSavedValuesToDefault();
		}

		/// <summary>
		/// When the backing save is not an ICloudGameSave this returns without calling callback, as
		/// do Deserialize and the other cloud wrappers.
		/// </summary>
		public void ReadFromCloudStorage(OnReadSaveDataDelegate callback)
		{
			ICloudGameSave cloudService = _CurrentGameSave as ICloudGameSave;
			if (cloudService != null)
			{
				cloudService.ReadFromCloudStorage(callback);
			}
		}

		/// <summary>
		/// The callback is only called when the write is handed on; when the backing save is not a
		/// cloud save, writing is disabled or a write is still pending, it is never called and only
		/// a warning is logged.
		/// </summary>
		public void SerializeToCloudStorage(OnSerializeSaveDataDelegate callback)
		{
			ICloudGameSave cloudService = _CurrentGameSave as ICloudGameSave;
			if (cloudService != null)
			{
				if(_WriteToCloudEnabled)
				{
					if(!_WriteToCloudInProgress)
					{
						_WriteToCloudInProgress = true;
						cloudService.SerializeToCloudStorage(delegate(DalviVex.GCRetCode result) 
							{
								// The flag is cleared before forwarding, so the caller's callback
								// may start the next write itself.
								_WriteToCloudInProgress = false;
								callback(result);
							});
					}
					else
					{
						Debug.LogWarning(TAG + "SerializeToCloudStorage did not save as we are already writting.");
					}
				}
				else
				{
					Debug.LogWarning(TAG + "SerializeToCloudStorage did not save as writing to cloud is disabled.");
				}
			}
		}

		/// <summary>
		/// force skips the enable check, so SerializeToLocalStorage(true) writes even before cloud
		/// writing is enabled; false is returned when nothing was written or the backing save is
		/// not a cloud save.
		/// </summary>
		public bool SerializeToLocalStorage(bool force = false)
		{
			ICloudGameSave cloudService = _CurrentGameSave as ICloudGameSave;
			if (cloudService != null)
			{
				if(_WriteToCloudEnabled || force)
				{
					return cloudService.SerializeToLocalStorage(force);
				}
				else
				{
					Debug.LogWarning(TAG + "SerializeToLocalStorage did not save as writing to cloud is disabled.");
				}
			}

			return false;
		}

		public void Deserialize(JsonSaveData data, OnDeserializeSaveDataDelegate callback)
		{
			ICloudGameSave cloudService = _CurrentGameSave as ICloudGameSave;
			if (cloudService != null)
			{
				cloudService.Deserialize(data, callback);
			}
		}

		#region ISaveGame

		public void SetString(string key, string val)
		{
			_CurrentGameSave.SetString(key, val);
		}

		public void SetFloat(string key, float val)
		{
			_CurrentGameSave.SetFloat(key, val);
		}

		public void SetDouble(string key, double val)
		{
			_CurrentGameSave.SetDouble(key, val);
		}

		public void SetInt(string key, System.Int64 val)
		{
			_CurrentGameSave.SetInt(key, val);
		}

		public string GetString(string key, string defaultVal = "")
		{
			return _CurrentGameSave.GetString(key, defaultVal);
		}

		public float GetFloat(string key, float defaultVal)
		{
			return _CurrentGameSave.GetFloat(key, defaultVal);
		}

		public double GetDouble(string key, double defaultVal)
		{
			return _CurrentGameSave.GetDouble(key, defaultVal);
		}

		public System.Int64 GetInt64(string key, System.Int64 defaultVal)
		{
			return _CurrentGameSave.GetInt64(key, defaultVal);
		}

		/// <summary>
		/// The 64-bit value is narrowed with an unchecked cast, so values outside int range wrap:
		/// 4294967301 (2^32 + 5) comes back as 5.
		/// </summary>
		public int GetInt(string key, int defaultVal = 0)
		{
			return (int)_CurrentGameSave.GetInt64(key, defaultVal);
		}

		public bool HasKey(string key)
		{
			return _CurrentGameSave.HasKey(key);
		}

		/// <summary>
		/// With the cloud client as backing save, the forwarded call throws NotSupportedException
		/// right after this warning.
		/// </summary>
		public void DeleteKey(string key)
		{
			Debug.LogWarning(TAG + "DeleteKey is not compatible when running with cloud save games!");
			_CurrentGameSave.DeleteKey(key);
		}

		#endregion

		#region ISaveDump

		/// <summary>
		/// Uses the inspector filename; logs an error and writes nothing when it is null or empty.
		/// </summary>
		public void SaveGameSaveDump()
		{
			if (_SaveFilename.IsEmptyOrNull())
			{
				Debug.LogError(TAG + "Wrong path or filename.");
				return;
			}

			SaveGameSaveDump(_SaveFilename);
		}

		public bool LoadGameSaveDump(string filename)
		{
			return _CurrentGameSave.LoadGameSaveDump(filename);
		}

		public bool SaveGameSaveDump(string filename)
		{
			return _CurrentGameSave.SaveGameSaveDump(filename);
		}

		public void StartSaveTimer()
		{
			// Continues from the time already accumulated; only Stop resets it.
			_SaveTimer.Start ();
		}

		public void StopSaveTimer()
		{
			_SaveTimer.Stop ();
		}

		public void PauseSaveTimer()
		{
			// Keeps the elapsed time: paused after 120 s and started again, the timer fires after
			// 60 more seconds.
			_SaveTimer.Pause ();
		}
		#endregion

		public void SetWriteToCloudStorageEnabled(bool value)
		{
			// Logs only on an actual change.
			if(_WriteToCloudEnabled != value)
			{
				_WriteToCloudEnabled = value;
				Debug.Log(TAG + "Write to cloud stogate changed to: " + _WriteToCloudEnabled);
			}
		}

		private void OnSaveTimerWantsToSave()
		{
			// The empty callback discards the result; failures still surface through the warnings
			// here and the cloud client's global error handling.
			SerializeToCloudStorage(delegate (DalviVex.GCRetCode result){ });
		}

		/// <summary>
		/// Accumulates RealTime.DeltaTime while running and calls DoSave each time the total
		/// reaches 180 seconds, then restarts from zero, dropping any time past 180 in that frame.
		/// </summary>
		private class SaveTimer 
		{
			public delegate void DoSaveDelegate();
		
			const float _SaveInterval = 180;

			float _CurrentTime;

			DoSaveDelegate DoSave;

			bool _Running;

			/// <summary>
			/// Hides the parameterless constructor so every timer has a callback.
			/// </summary>
			private SaveTimer() {}

			public SaveTimer(DoSaveDelegate callback)
			{
				DoSave = callback;
				_Running = false;
			}

			public void Update()
			{
				if (!_Running)
					return;
				
				_CurrentTime += RealTime.DeltaTime;

				if (_CurrentTime >= _SaveInterval)
				{
					_CurrentTime = 0;
					DoSave();
				}
			}

			public void Start()
			{
				if (!_Running)
				{
					_Running = true;
				}
			}

			public void Stop()
			{
				if (_Running)
				{
					_CurrentTime = 0;
					_Running = false;
				}
			}

			public void Pause()
			{
				if (_Running)
				{
					_Running = false;
				}
			}
		}

		private void OnApplicationGoingToBackground()
		{
			// Only when cloud writing is enabled: queues a write, then flushes queued cloud
			// messages straight away.
			if(_WriteToCloudEnabled)
			{
				Debug.Log(TAG + "SAVING TO CLOUD.");

				SerializeToCloudStorage(delegate (DalviVex.GCRetCode result){ });

				//Flush enqueues to run before the app generates the pause event?
				CloudGameMessageQueue.FlushEnqueuedMessages(); 
			}
		}
	}

	/// <summary>
	/// Values keep the type they were stored with; each getter converts on read and returns the
	/// default only when the key is absent.
	/// </summary>
	public class DataContainer : Dictionary<string, object>
	{
		public DataContainer()
			:base()
		{
		}

		/// <summary>
		/// Inserts or overwrites, so a duplicate key replaces the old value instead of throwing as
		/// Add would.
		/// </summary>
		public void SetValue<T>(string key, T value)
		{
			if (ContainsKey(key))
			{
				this[key] = value;
			}
			else
			{
				Add(key, value);
			}
		}

		public string GetString(string key, string defaultVal)
		{
			if (ContainsKey(key))
			{
				object sobj = this[key];
				// Convert.ToString formats any stored type, so a stored long 42 returns "42" and a
				// stored null returns an empty string.
				return Convert.ToString(sobj);
			}
			else
			{
				return defaultVal;
			}
		}

		public float GetFloat(string key, float defaultVal)
		{
			if (ContainsKey(key))
			{
				object sobj = this[key];
				// Reads through double and then narrows, so a stored int or a string like "2.5"
				// also works; text is parsed with the current culture and unparsable text throws
				// FormatException.
				return (float)Convert.ToDouble(sobj);
			}
			else
			{
				return defaultVal;
			}
		}

		public double GetDouble(string key, double defaultVal)
		{
			if (ContainsKey(key))
			{
				object sobj = this[key];
				return Convert.ToDouble(sobj);
			}
			else
			{
				return defaultVal;
			}
		}

		public System.Int64 GetInt64(string key, System.Int64 defaultVal)
		{
			if (ContainsKey(key))
			{
				object sobj = this[key];
				return Convert.ToInt64(sobj);
			}
			else
			{
				return defaultVal;
			}
		}

		public int GetInt(string key, int defaultVal)
		{
			if (ContainsKey(key))
			{
				object sobj = this[key];
				// Convert.ToInt32 throws OverflowException for stored values outside int range,
				// whereas the controller's GetInt wraps them.
				return Convert.ToInt32(sobj);
			}
			else
			{
				return defaultVal;
			}
		}

		public bool HasKey(string key)
		{
			return ContainsKey(key);
		}

		public void DeleteKey(string key)
		{
			// Removing a key that is not present does nothing.
			Remove(key);
		}
	}
}
