using DalviVex;
using Utilities.Concurrency;

namespace Our
{
	/// <summary>
	/// Reads one game record (data shared by all players, such as the game data tables) through the
	/// cloud client's storage module. A missing record answers NO_DATA. Callbacks run on the main
	/// thread.
	/// </summary>
	public static class CloudDataRequest
	{
		private const string TAG = "CloudDataRequest: ";

		public delegate void ResponseDelegate(GCRetCode result, string key, string data);

		public static void GetGameData(string key, ResponseDelegate callback)
		{
			StorageModule storageModule = QuanolixCloud.GetStorageModule();
			if (storageModule == null)
			{
				ThreadingHelper.Get().QueueOnMainThread(() => callback(GCRetCode.UNINITIALISED, key, null));
				return;
			}

			// The data arrives before the event that ends the request.
			string value = null;
			storageModule.GetGameData(key,
				delegate (string dataKey, string data) { value = data; },
				delegate (GCRetCode code, string message)
				{
					ThreadingHelper.Get().QueueOnMainThread(() => callback(code, key, value));
				});
		}
	}
}
