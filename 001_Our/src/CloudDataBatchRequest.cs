using System.Collections.Generic;
using DalviVex;
using Utilities.Concurrency;

namespace Our
{
	/// <summary>
	/// Reads several game records at once and answers when all have been answered: success when
	/// every one was read, the result of each key, and the data of those read. The callback runs on
	/// the main thread.
	/// </summary>
	public static class CloudDataBatchRequest
	{
		private const string TAG = "CloudDataBatchRequest: ";

		public delegate void ResponseDelegate(bool success, Dictionary<string, GCRetCode> results, Dictionary<string, string> data);

		public static void GetGameData(List<string> keys, ResponseDelegate callback)
		{
			// The caller may change its list while the requests run.
			List<string> requestedKeys = new List<string>(keys);
			Dictionary<string, GCRetCode> results = new Dictionary<string, GCRetCode>();
			Dictionary<string, string> data = new Dictionary<string, string>();

			if (requestedKeys.Count == 0)
			{
				ThreadingHelper.Get().QueueOnMainThread(() => callback(true, results, data));
				return;
			}

			foreach (string key in requestedKeys)
			{
				CloudDataRequest.GetGameData(key, delegate (GCRetCode result, string dataKey, string value)
					{
						results[dataKey] = result;
						if (result == GCRetCode.OK)
							data[dataKey] = value;

						if (results.Count == requestedKeys.Count)
						{
							bool success = data.Count == results.Count;
							callback(success, results, data);
						}
					});
			}
		}
	}
}
