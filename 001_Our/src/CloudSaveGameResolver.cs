using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Decides whether a save that was read, from the local file or from the cloud, is valid game
	/// data for the save client: it must be readable as the JSON that GameSaveJSONSerializer writes.
	/// Missing data (a new player) is NO_DATA, unreadable data is ERROR.
	/// </summary>
	public class CloudSaveGameResolver
	{
		#region Constants
		private const string TAG = "CloudSaveGameResolver: ";
		#endregion

		#region Data
		private readonly QuanolixCloudGameSaveClient _Client;
		#endregion

		public CloudSaveGameResolver(QuanolixCloudGameSaveClient client)
		{
			_Client = client;
		}

		public void Run(JsonSaveData data, Action<DalviVex.GCRetCode, GameSaveJSONSerializer> onResolved)
		{
			if (data == null || data.Json.IsEmptyOrNull())
			{
				onResolved(DalviVex.GCRetCode.NO_DATA, null);
				return;
			}

			GameSaveJSONSerializer validData = new GameSaveJSONSerializer();
			if (!validData.FromJson(data.Json))
			{
				Debug.LogError(TAG + "Unreadable " + data.DataLocation + " save data.");
				onResolved(DalviVex.GCRetCode.ERROR, null);
				return;
			}

			onResolved(DalviVex.GCRetCode.OK, validData);
		}
	}
}
