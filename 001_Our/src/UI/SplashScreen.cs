using System.Collections;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The splash shown while the app starts. Once started it moves on to the base level, unless
	/// something holds it with Pause(); each Pause() needs its own Unpause(), so the start sequence
	/// and the message screen can hold it independently.
	/// </summary>
	public class SplashScreen : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "SplashScreen: ";

		private static SplashScreen _Instance;
		#endregion


		#region Inspector
		[SerializeField] private string _NextLevelName = "military_base";
		#endregion


		#region Fields
		private int _PauseCount = 0;
		#endregion


		#region Getters
		public static SplashScreen Get()
		{
			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		public void Pause()
		{
			_PauseCount++;
		}


		public void Unpause()
		{
			if (_PauseCount == 0)
			{
				Debug.LogError(TAG + "Unpause without Pause!");
				return;
			}

			_PauseCount--;
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
			}
		}


		protected void OnDestroy()
		{
			if (_Instance == this)
				_Instance = null;
		}


		protected void Start()
		{
			StartCoroutine(LoadNextLevelWhenUnpaused());
		}
		#endregion


		#region Private / Instance Methods
		//! Waits a frame first, so that the Start of every object of the scene has had its chance to pause.
		private IEnumerator LoadNextLevelWhenUnpaused()
		{
			do
			{
				yield return null;
			}
			while (_PauseCount > 0);

			App.Get().LoadLevel(_NextLevelName);
		}
		#endregion
	}
}
