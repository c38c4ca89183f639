using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The application's events and level loading. It lives from the first scene on
	/// (DontDestroyOnLoad), so everything started later may subscribe to it.
	/// </summary>
	public class App : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "App: ";

		private static App _Instance;
		private static bool _IsShuttingDown = false;
		#endregion


		#region Events
		//! raised when the application is paused (sent to the background).
		public event Action OnAppEnterBackground;

		//! raised after a level loaded through LoadLevel (or any other way) has been loaded.
		public event Action OnFinishLevelLoad;
		#endregion


		#region Getters
		public static App Get()
		{
			return _Instance;
		}


		//! true from the moment the application starts quitting, while objects are being destroyed.
		public static bool IsShuttingDown
		{
			get { return _IsShuttingDown; }
		}
		#endregion


		#region Properties
		//! the screen's diagonal in pixels, the measure that squared drag distances are divided by.
		public float AproximatedScreenSize
		{
			get { return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height); }
		}
		#endregion


		#region Public / Instance Methods
		public void LoadLevel(string levelName)
		{
			Debug.Log(TAG + "Loading level " + levelName);
			Application.LoadLevel(levelName);
		}


		//! Restarts the current level from the pause screen, so the time paused there runs again.
		public void RestartLevel()
		{
			Time.timeScale = 1f;
			ReloadCurrentMap();
		}


		public void ReloadCurrentMap()
		{
			LoadLevel(Application.loadedLevelName);
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				_IsShuttingDown = false;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(gameObject);
			}
		}


		protected void OnApplicationPause(bool paused)
		{
			if (paused && OnAppEnterBackground != null)
				OnAppEnterBackground();
		}


		protected void OnApplicationQuit()
		{
			_IsShuttingDown = true;
		}


		protected void OnLevelWasLoaded(int level)
		{
			if (OnFinishLevelLoad != null)
				OnFinishLevelLoad();
		}
		#endregion
	}
}
