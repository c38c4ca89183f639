using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities.Concurrency
{
	/// <summary>
	/// Runs work queued from other threads (e.g. the callbacks of network requests) on the main
	/// thread, in its Update, in the order it was queued.
	/// </summary>
	public class ThreadingHelper : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "ThreadingHelper: ";

		private static ThreadingHelper _Instance;
		#endregion


		#region Fields
		private readonly List<Action> _QueuedActions = new List<Action>();
		private readonly List<Action> _RunningActions = new List<Action>();
		#endregion


		#region Getters
		public static ThreadingHelper Get()
		{
			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		//! May be called from any thread.
		public void QueueOnMainThread(Action action)
		{
			lock (_QueuedActions)
			{
				_QueuedActions.Add(action);
			}
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(gameObject);
			}
		}


		protected void OnDestroy()
		{
			if (_Instance == this)
				_Instance = null;
		}


		protected void Update()
		{
			lock (_QueuedActions)
			{
				_RunningActions.AddRange(_QueuedActions);
				_QueuedActions.Clear();
			}

			for (int i = 0; i < _RunningActions.Count; i++)
			{
				try
				{
					_RunningActions[i]();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			_RunningActions.Clear();
		}
		#endregion
	}
}
