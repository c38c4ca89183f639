/*
 * Keeps the player's save as key-value data in memory and syncs it with the cloud service or, when
 * signed out, with an encoded local file. Every setter writes both into the full data set, which
 * all getters read, and into a pending set holding only changes not yet confirmed by the cloud. A
 * cloud write sends a copy of the pending set through a write request; when that request reports
 * OK, the entries it carried are removed from the pending set, so the next write carries only
 * later changes. Only one cloud request, read or write, runs at a time through _ActiveRequest.
 * Reads hand raw data to the caller, who then calls Deserialize to resolve and install it.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Our.UI;

namespace Our
{
	public class QuanolixCloudGameSaveClient : MonoBehaviour, ICloudGameSave
	{
		private const string TAG = "QuanolixCloudGameSaveClient: ";

		private const int _MaxRetries = 3;
		private const float _TimeBetweenRetries = 5;

		/// <summary>
		/// Full current save; every getter, the dump and the local file use it.
		/// </summary>
		GameSaveJSONSerializer _PlayerData = new GameSaveJSONSerializer();

		/// <summary>
		/// Changes not yet confirmed by a successful cloud write; entries leave it only through
		/// PrepareDataForNextSend or a reset.
		/// </summary>
		GameSaveJSONSerializer _PlayerDataToSend = new GameSaveJSONSerializer();
		/// <summary>
		/// Copy taken by the last GetDataToWrite; null when no write is waiting for its result.
		/// </summary>
		GameSaveJSONSerializer _PlayerDataSent;

		/// <summary>
		/// Shared by reads and writes, so a running read refuses a write and the other way round.
		/// </summary>
		QuanolixCloudSaveRequest _ActiveRequest;

		private OnSerializeSaveDataDelegate _OnSerializeSaveData;

		public const string _MetaDataSaveCounterKey = "SaveCounter";
		/// <summary>
		/// Incremented by each GetDataToWrite and written into the pending set's metadata;
		/// Deserialize reloads it from stored metadata.
		/// </summary>
		int _SaveCounter;

		public QuanolixCloudGameSaveClient()
		{
		}

		public void ResetSavedValuesToDefault()
		{
			// Clears both in-memory sets, forgets any in-flight copy and deletes the files in the
			// local save directory.
			_PlayerData.ResetSavedValuesToDefault();
			_PlayerDataToSend.ResetSavedValuesToDefault();

			_PlayerDataSent = null;

			DeleteLocalData();
		}

		public void DeleteLocalData()
		{
			string directory = GetLocalSaveDirectory();
			FileUtils.Get().DeleteAllFilesInDirectory(directory, false);
		}

		public void SetString(string key, string val)
		{
			{
				// Both sets get the same value, so the change is readable at once and also queued
				// for the next cloud write.
				_PlayerData.SetValue<string>(key, val);
				_PlayerDataToSend.SetValue<string>(key, val);
			}
		}

		public void SetFloat(string key, float val)
		{
			{
				_PlayerData.SetValue<float>(key, val);
				_PlayerDataToSend.SetValue<float>(key, val);
			}
		}

		public void SetDouble(string key, double val)
		{
			{
				_PlayerData.SetValue<double>(key, val);
				_PlayerDataToSend.SetValue<double>(key, val);
			}
		}

		public void SetInt(string key, long val)
		{
			{
				_PlayerData.SetValue<long>(key, val);
				_PlayerDataToSend.SetValue<long>(key, val);
			}
		}

		public string GetString(string key, string defaultVal)
		{
			return _PlayerData.GetString(key, defaultVal);
		}

		public float GetFloat(string key, float defaultVal)
		{
			return _PlayerData.GetFloat(key, defaultVal);
		}

		public double GetDouble(string key, double defaultVal)
		{
			return _PlayerData.GetDouble(key, defaultVal);
		}

		public System.Int64 GetInt64(string key, System.Int64 defaultVal)
		{
			return _PlayerData.GetInt64(key, defaultVal);
		}

		public int GetInt(string key, int defaultVal)
		{
			// Narrowed with an unchecked cast, so values outside int range wrap instead of
			// throwing.
			return (int)_PlayerData.GetInt64(key, defaultVal);
		}

		public bool HasKey(string key)
		{
			return _PlayerData.HasKey(key);
		}

		public void DeleteKey(string key)
		{
			throw new NotSupportedException();
		}

		public bool LoadGameSaveDump(string filename)
		{
			if (string.IsNullOrEmpty(filename))
				return false;

			// The plain JSON path without the "b"; the full set is replaced only when parsing
			// succeeds, and the pending set is untouched, so loaded values are not queued for the
			// cloud.
			string path = GetLocalSavePath(filename, false);

			string json = null;
			if (FileUtils.Get().ReadFile(path, out json))
			{
				GameSaveJSONSerializer data = new GameSaveJSONSerializer();
				if (data.FromJson(json))
				{
					_PlayerData = data;
					return true;
				}
			}

			return false;
		}

		public bool SaveGameSaveDump(string filename)
		{
			if (string.IsNullOrEmpty(filename))
				return false;

			// With filename "savedump" this is persistentDataPath/save/savedump. holding the full
			// set as plain JSON.
			string path = GetLocalSavePath(filename, false);
			string json = _PlayerData.ToJson();

			Log.PrintAndLog(TAG + "Creating SaveDump in " + path, Color.magenta, "Application");

			return FileUtils.Get().WriteFile(path, json, false);
		}

		/// <summary>
		/// When signed out, this falls back to the encrypted local file. When signed in and a
		/// request is already running, the callback gets DUPLICATE_REQUEST straight away and
		/// no new request starts.
		/// </summary>
		public void ReadFromCloudStorage(OnReadSaveDataDelegate callback)
		{
			if (callback == null)
			{
				throw new Exception(TAG + "ReadFromCloudStorage: Invalid parameter.");
			}

			if (Cloud.Get().IsAuthenticated() == false)
			{
				ReadFromLocalStorage(callback);
				return;
			}

			if (_ActiveRequest != null && _ActiveRequest.InProgress == true)
			{
				Debug.LogWarning(TAG + "ReadFromCloudStorage a cloud request is currently in progress.");
				callback(DalviVex.GCRetCode.DUPLICATE_REQUEST, null);
				return;
			}

			_ActiveRequest = new QuanolixCloudSaveReadRequest(callback);
			// A dispatch failure such as NOT_AUTHORISED or UNINITIALISED goes to the global
			// handler, and callback is not called here.
			DalviVex.GCRetCode code = _ActiveRequest.Dispatch();
			if (code != DalviVex.GCRetCode.OK)
			{
				Cloud.Get().GlobalEventHandler(code, false);
			}
		}

		/// <summary>
		/// When signed out, the local file is written and its success is reported as OK or
		/// ERROR. When signed in, only the keys changed since the last successful
		/// write are sent.
		/// </summary>
		public void SerializeToCloudStorage(OnSerializeSaveDataDelegate callback)
		{
			if (callback == null)
			{
				throw new Exception(TAG + "SerializeToCloudStorage: Invalid parameter.");
			}

			// if not authenticated no point in trying to flush 
			if (!Cloud.Get().IsAuthenticated())
			{
				bool success = SerializeToLocalStorage(false);
				callback(success ? DalviVex.GCRetCode.OK : DalviVex.GCRetCode.ERROR);
				return;
			}

			if (_ActiveRequest != null && _ActiveRequest.InProgress == true)
			{
				Debug.LogWarning(TAG + "SerializeToCloudStorage a cloud request is currently in progress.");
				callback(DalviVex.GCRetCode.DUPLICATE_REQUEST);
				return;
			}

			// Stored before dispatch because OnSerializeSaveDataInternal calls it when the request
			// finishes, possibly after several retries.
			_OnSerializeSaveData = callback;

			// GetDataToWrite is passed rather than its result because the request calls it again
			// on every retry.
			_ActiveRequest = new QuanolixCloudSaveWriteRequest(GetDataToWrite, OnSerializeSaveDataInternal);
			DalviVex.GCRetCode code = _ActiveRequest.Dispatch();

			// NO_DATA here means GetDataToWrite had nothing queued. It is reported as OK
			// because nothing needed to be sent.
			if (code == DalviVex.GCRetCode.NO_DATA)
			{
				Debug.LogWarning(TAG + "SerializeToCloudStorage: No changes since last send! Nothing was sent.");
				callback(DalviVex.GCRetCode.OK);
			}
			else if (code != DalviVex.GCRetCode.OK)
			{
				Cloud.Get().GlobalEventHandler(code, false);
			}
		}

		/// <summary>
		/// This reports NO_DATA when no local save exists and ERROR when
		/// the read fails. The file is decoded with the same key that SerializeToLocalStorage
		/// encodes with.
		/// </summary>
		private void ReadFromLocalStorage(OnReadSaveDataDelegate callback)
		{
			// The same path SerializeToLocalStorage writes: persistentDataPath/save/sdb.
			string path = GetLocalSavePath(true);
			if (FileUtils.Get().FileExists(path))
			{
				byte[] fileData;
				if (FileUtils.Get().ReadFile(path, out fileData))
				{
					var encoder = new SaveDataEncoder(GameSaveController.Get().SaveEncodeKey);
					fileData = encoder.DecodeSaveData(fileData);

					JsonSaveData save = new JsonSaveData(fileData, JsonSaveData.Location.Local);
					callback(DalviVex.GCRetCode.OK, save);
				}
				else
				{
					callback(DalviVex.GCRetCode.ERROR, null);
				}
			}
			else
			{
				callback(DalviVex.GCRetCode.NO_DATA, null);
			}
		}

		public bool SerializeToLocalStorage(bool force)
		{
			Debug.Log("QuanolixCloudGameSaveClient: Serializing local storage save!!!");
			// The full set is written as BSON, not only pending changes; force does not change
			// what is written.
			byte[] json = _PlayerData.ToBson();

			string localSavePath = GetLocalSavePath(true);
			Debug.Log("QuanolixCloudGameSaveClient: Local storage save path: " + localSavePath);

			var encoder = new SaveDataEncoder(GameSaveController.Get().SaveEncodeKey);
			json = encoder.EncodeSaveData(json);

			bool ret = FileUtils.Get().WriteFile(localSavePath, json, false);

			if (ret)
			{
				Debug.Log("QuanolixCloudGameSaveClient: Local storage save succeeded!");
			}
			else
			{
				Debug.Log("QuanolixCloudGameSaveClient: Local storage save failed!");
			}

			return ret;
		}

		/// <summary>
		/// Null when nothing is pending, which the write request turns into NO_DATA. Otherwise the
		/// counter is bumped into the metadata and a fresh copy returned; since each retry calls
		/// this again, a write that retries twice raises the counter by three and picks up changes
		/// made between attempts.
		/// </summary>
		private GameSaveJSONSerializer GetDataToWrite()
		{
			if (_PlayerDataToSend.Count() <= 0)
				return null;
			else
			{
				_PlayerDataToSend.MetaData.SetValue<int>(_MetaDataSaveCounterKey, ++_SaveCounter);

				_PlayerDataSent = new GameSaveJSONSerializer();
				_PlayerDataSent.CopyDataFrom(_PlayerDataToSend);

				return _PlayerDataSent;
			}
		}

		private void OnSerializeSaveDataInternal(DalviVex.GCRetCode result)
		{
			// Only a successful write shrinks the pending set; after an error everything stays
			// queued for the next write.
			if (result == DalviVex.GCRetCode.OK)
			{
				PrepareDataForNextSend();
				_PlayerDataSent = null;
			}

			_OnSerializeSaveData(result);
		}

		/// <summary>
		/// Drops each pending key whose value still compares equal to the one just sent; a key
		/// changed to a different value while the write ran stays queued.
		/// </summary>
		private void PrepareDataForNextSend()
		{
			if (_PlayerDataSent == null)
				return;

			foreach (var entrySent in _PlayerDataSent.Data)
			{
				if (_PlayerDataToSend.HasKey(entrySent.Key) && (entrySent.Value == _PlayerDataToSend.Data[entrySent.Key]))
				{
					_PlayerDataToSend.DeleteKey(entrySent.Key);
				}
			}
		}

		public void Deserialize(JsonSaveData data, OnDeserializeSaveDataDelegate callback)
		{
			CloudSaveGameResolver resolver = new CloudSaveGameResolver(this);
			resolver.Run(data, (result, validData) =>
				{
					// On OK the resolved data replaces the full set and the counter resumes from
					// its metadata, defaulting to 1; any other result changes nothing and is only
					// passed on.
					if (result == DalviVex.GCRetCode.OK)
					{
						_PlayerData = validData;
						_SaveCounter = _PlayerData.MetaData.GetInt(_MetaDataSaveCounterKey, 1);
					}

					callback(result);
				});
		}

		DalviVex.GCRetCode VerifyCloudPrerequisites()
		{
			// Initialisation is checked first, so a cloud that is neither initialised nor signed
			// in reports UNINITIALISED.
			if (!Cloud.Get().IsInitalised())
				return DalviVex.GCRetCode.UNINITIALISED;

			if (!Cloud.Get().IsAuthenticated())
				return DalviVex.GCRetCode.NOT_AUTHORISED;

			return DalviVex.GCRetCode.OK;
		}

		public string GetLocalSavePath(bool bsonFormat)
		{
			// With bsonFormat true this is persistentDataPath/save/sdb., the encoded local save.
			return GetLocalSavePath("sd", bsonFormat);
		}

		private string GetLocalSavePath(string filenameWithoutExtension, bool bsonFormat)
		{
			string dir = GetLocalSaveDirectory();
			string filenameWithExt = null;
			// The "b" marks the BSON variant: "sd" gives "sdb." and "savedump" without BSON gives
			// "savedump.".
			if (bsonFormat)
			{
				filenameWithExt = filenameWithoutExtension + "b.";
			}
			else
			{
				filenameWithExt = filenameWithoutExtension + ".";
			}

			return dir + filenameWithExt;
		}

		private string GetLocalSaveDirectory()
		{
			return Path.Combine(Application.persistentDataPath, "save/");
		}
	}
}
