using DalviVex;
using RaldaroUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.Concurrency;

namespace Our
{
	/// <summary>
	/// Keeps the cloud session of the game alive while nothing else talks to the server, and
	/// reloads the app when the session is lost: scene 1 signs the user in again.
	/// </summary>
	public class CloudGameController : MonoBehaviour
	{
		private const string TAG = "CloudGameController: ";

		//! The scene that holds the app's root objects and runs the sign-in stages.
		private const int _InitializationSceneIndex = 1;

		private static CloudGameController _Instance;

		[Tooltip("Seconds between two session refreshes while the session is kept alive.")]
		[SerializeField]
		protected float _KeepAliveInterval = 60.0f;

		private bool _KeepSessionAlive = true;
		private float _TimeSinceRefresh = 0.0f;

		public static CloudGameController Get()
		{
			return _Instance;
		}

		#region MonoBehaviour
		private void Awake()
		{
			if (_Instance == null)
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
				_Instance = null;
		}

		private void Update()
		{
			if (!_KeepSessionAlive || !Cloud.Get().IsAuthenticated())
				return;

			_TimeSinceRefresh += RealTime.DeltaTime;
			if (_TimeSinceRefresh >= _KeepAliveInterval)
			{
				_TimeSinceRefresh = 0.0f;
				QuanolixCloud.GetUserModule().RefreshSession(delegate (GCRetCode code, string message)
					{
						if (code != GCRetCode.OK)
							ThreadingHelper.Get().QueueOnMainThread(() => Cloud.Get().GlobalEventHandler(code, false));
					});
			}
		}
		#endregion

		#region Public Methods
		//! Off where the game's own requests (such as the timed saves) keep the session in use.
		public void KeepSessionAlive(bool keepAlive)
		{
			_KeepSessionAlive = keepAlive;
			_TimeSinceRefresh = 0.0f;
		}

		public void RequestAppReload()
		{
			Debug.Log(TAG + "Reloading the app.");
			SceneManager.LoadScene(_InitializationSceneIndex);
		}
		#endregion
	}
}
