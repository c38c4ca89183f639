using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Runs actions after a delay, from its Update. An action is known by its delegate, so a method
	/// scheduled twice runs twice and RemoveAction(method) removes every pending run of it.
	/// </summary>
	public class ActionScheduler : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "ActionScheduler: ";

		private static ActionScheduler _Instance;
		#endregion


		#region Types
		private class ScheduledAction
		{
			public Action _Action;
			public float _RemainingTime;
		}
		#endregion


		#region Fields
		private List<ScheduledAction> _Actions = new List<ScheduledAction>();
		#endregion


		#region Getters
		public static ActionScheduler Get()
		{
			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		public void ScheduleAction(Action action, float delay)
		{
			if (action == null)
			{
				Debug.LogError(TAG + "Cannot schedule null action!");
				return;
			}

			_Actions.Add(new ScheduledAction { _Action = action, _RemainingTime = delay });
		}


		public bool ContainsAction(Action action)
		{
			return _Actions.Exists(a => a._Action == action);
		}


		public void RemoveAction(Action action)
		{
			_Actions.RemoveAll(a => a._Action == action);
		}


		//! Every pending run of the action is moved to run after the new delay.
		public void RescheduleAction(Action action, float delay)
		{
			for (int i = 0; i < _Actions.Count; i++)
			{
				if (_Actions[i]._Action == action)
					_Actions[i]._RemainingTime = delay;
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


		/// <summary>
		/// The actions due this frame run in the order they were scheduled; one removed or rescheduled
		/// by an earlier one is skipped, and one scheduled meanwhile waits for the next frame.
		/// </summary>
		protected void Update()
		{
			bool anyDue = false;
			for (int i = 0; i < _Actions.Count; i++)
			{
				_Actions[i]._RemainingTime -= Time.deltaTime;
				anyDue |= _Actions[i]._RemainingTime <= 0f;
			}

			if (!anyDue)
				return;

			List<ScheduledAction> dueActions = _Actions.FindAll(a => a._RemainingTime <= 0f);
			for (int i = 0; i < dueActions.Count; i++)
			{
				ScheduledAction scheduled = dueActions[i];
				if (scheduled._RemainingTime <= 0f && _Actions.Remove(scheduled))
					scheduled._Action();
			}
		}
		#endregion
	}
}
