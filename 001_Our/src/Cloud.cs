using System;
using DalviVex;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The game's door to the cloud service. It starts the DalviVex client from its configuration,
	/// tells whether the user is signed in, keeps an estimate of the server's clock (every game
	/// message reply carries the server time) and handles the errors of cloud calls that have no
	/// handler of their own. One instance lives in scene 1 and survives scene loads.
	/// </summary>
	public class Cloud : MonoBehaviour
	{
		private const string TAG = "Cloud: ";

		private static Cloud _Instance;

		private static readonly DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region Editor fields
		//! Server address, port timeout and the client version sent to the server.
		public QuanolixCloudConfiguraion _Configuration = new QuanolixCloudConfiguraion();
		#endregion

		private bool _Initalised = false;
		private CloudUser _AuthenticatedUser;

		//! Server time minus device time, from the last reply that carried the server time.
		private TimeSpan _ServerTimeOffset = TimeSpan.Zero;

		#region Properties
		public static Cloud Get()
		{
			// What wakes before the cloud in scene 1 (the save controller, which initialises the game
			// data's timers) finds it all the same.
			if (_Instance == null)
				_Instance = FindObjectOfType<Cloud>();
			return _Instance;
		}

		//! The version of this client, as configured; the server decides whether it may play.
		public static Version ClientVersion
		{
			get { return _Instance._Configuration._ApplicationVersion.CovertToSystemVersion(); }
		}

		//! While false, GlobalEventHandler only logs.
		public bool GlobalEventHandlerEnabled { get; set; }

		//! The signed-in user, null while signed out.
		public CloudUser AuthenticatedUser
		{
			get { return IsAuthenticated() ? _AuthenticatedUser : null; }
		}

		//! UTC now on the server's clock, or on the device's until a reply has told the server time.
		public DateTime ApproximateServerTime
		{
			get { return DateTime.UtcNow + _ServerTimeOffset; }
		}
		#endregion

		#region MonoBehaviour
		private void Awake()
		{
			if (_Instance == null || _Instance == this)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate.");
				DestroyImmediate(gameObject);
			}
		}

		private void OnDestroy()
		{
			if (_Instance == this)
			{
				QuanolixCloud.Shutdown();
				CloudGameMessageQueue.Clear();
				_Instance = null;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Starts the cloud client, signed out. The callback gets INITIALISED.
		/// </summary>
		public void Initalise(Action<GCRetCode> callback)
		{
			QuanolixCloud.Initialize(_Configuration);
			_Initalised = true;
			Log(TAG + "Initalised for " + _Configuration._ServerURL);

			callback(GCRetCode.INITIALISED);
		}

		public bool IsInitalised()
		{
			return _Initalised;
		}

		public bool IsAuthenticated()
		{
			return _Initalised && QuanolixCloud.GetUserModule() != null && QuanolixCloud.GetUserModule().IsLoggedIn();
		}

		/// <summary>
		/// For a cloud call that failed and has no handler of its own. An invalid or expired session
		/// or a refused sign-in cannot be mended by trying again, and a critical call leaves the game
		/// nowhere to go: both reload the app, which signs in again. Other errors are only logged.
		/// </summary>
		public void GlobalEventHandler(GCRetCode code, bool critical)
		{
			LogError(TAG + "Cloud call failed: " + code);

			if (!GlobalEventHandlerEnabled)
				return;

			bool sessionLost = code == GCRetCode.TOKEN_INVALID || code == GCRetCode.TOKEN_EXPIRED || code == GCRetCode.NOT_AUTHORISED;
			if ((sessionLost || critical) && CloudGameController.Get() != null)
			{
				CloudGameController.Get().RequestAppReload();
			}
		}

		public void Log(string message)
		{
			Debug.Log(message);
		}

		public void LogError(string message)
		{
			Debug.LogError(message);
		}
		#endregion

		#region Internal Methods
		//! Called by the sign-in request when the server has accepted the user.
		internal void OnAuthenticated()
		{
			_AuthenticatedUser = new CloudUser(QuanolixCloud._userID.ToString());
		}

		//! Called from replies (any thread) that carry the server's unix time.
		internal void OnServerTime(double unixTimestamp)
		{
			_ServerTimeOffset = _UnixEpoch.AddSeconds(unixTimestamp) - DateTime.UtcNow;
		}
		#endregion
	}
}
