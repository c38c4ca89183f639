using System;
using DalviVex;
using Utilities.Concurrency;

namespace Our
{
	/// <summary>
	/// Signing the user in and out through the cloud client's user module. Callbacks run on the
	/// main thread.
	/// </summary>
	public static class CloudUserRequest
	{
		private const string TAG = "CloudUserRequest: ";

		/// <summary>
		/// Signs in the account of the social platform, creating the cloud user the first time.
		/// </summary>
		public static void CreateOrAuthenticate(GCLogInType logInType, string userID, string accessToken, Action<GCRetCode> callback)
		{
			UserModule userModule = QuanolixCloud.GetUserModule();
			if (userModule == null)
			{
				ThreadingHelper.Get().QueueOnMainThread(() => callback(GCRetCode.UNINITIALISED));
				return;
			}

			userModule.CreateOrAuthenticate(logInType, userID, accessToken,
				delegate (string json) { Cloud.Get().OnAuthenticated(); },
				delegate (GCRetCode code, string message)
				{
					Cloud.Get().Log(TAG + "CreateOrAuthenticate: " + code + " " + message);
					ThreadingHelper.Get().QueueOnMainThread(() => callback(code));
				});
		}

		public static void LogOut(Action<GCRetCode> callback)
		{
			UserModule userModule = QuanolixCloud.GetUserModule();
			if (userModule == null)
			{
				ThreadingHelper.Get().QueueOnMainThread(() => callback(GCRetCode.UNINITIALISED));
				return;
			}

			userModule.LogOut(delegate (GCRetCode code, string message)
				{
					ThreadingHelper.Get().QueueOnMainThread(() => callback(code));
				});
		}
	}
}
