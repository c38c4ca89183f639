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

		//! The account of the last sign-in that the server accepted, which SignInAgain signs in again.
		private static GCLogInType _SignedInLogInType;
		private static string _SignedInUserID;
		private static string _SignedInAccessToken;

		/// <summary>
		/// Signs in the account of the social platform, creating the cloud user the first time.
		/// </summary>
		public static void CreateOrAuthenticate(GCLogInType logInType, string userID, string accessToken, Action<GCRetCode> callback)
		{
			SignIn(true, logInType, userID, accessToken, callback);
		}

		/// <summary>
		/// Signs in an existing account only: one that no cloud user has is refused, and none is created.
		/// </summary>
		public static void Authenticate(GCLogInType logInType, string userID, string accessToken, Action<GCRetCode> callback)
		{
			SignIn(false, logInType, userID, accessToken, callback);
		}

		/// <summary>
		/// Signs in again, as the start's authentication stage does (CreateOrAuthenticate), the account of
		/// the last accepted sign-in, whose save the game holds.
		/// </summary>
		public static void SignInAgain(Action<GCRetCode> callback)
		{
			CreateOrAuthenticate(_SignedInLogInType, _SignedInUserID, _SignedInAccessToken, callback);
		}

		private static void SignIn(bool create, GCLogInType logInType, string userID, string accessToken, Action<GCRetCode> callback)
		{
			UserModule userModule = QuanolixCloud.GetUserModule();
			if (userModule == null)
			{
				ThreadingHelper.Get().QueueOnMainThread(() => callback(GCRetCode.UNINITIALISED));
				return;
			}

			LoggedInCallback onLoggedIn = delegate (string json)
			{
				_SignedInLogInType = logInType;
				_SignedInUserID = userID;
				_SignedInAccessToken = accessToken;
				Cloud.Get().OnAuthenticated();
			};
			EventCallback onEvent = delegate (GCRetCode code, string message)
			{
				Cloud.Get().Log(TAG + (create ? "CreateOrAuthenticate: " : "Authenticate: ") + code + " " + message);
				ThreadingHelper.Get().QueueOnMainThread(() => callback(code));
			};
			if (create)
				userModule.CreateOrAuthenticate(logInType, userID, accessToken, onLoggedIn, onEvent);
			else
				userModule.Authenticate(logInType, userID, accessToken, onLoggedIn, onEvent);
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
