using System.Collections.Generic;
using UnityEngine;
using GameAction = AnimBehaviourBase.Action;

namespace Our
{
	/// <summary>
	/// Receives the actions given to its object, tells its listeners (the unit's brain, the damage
	/// handler, the scene controller) and runs the active ones every frame until they finish.
	/// </summary>
	public class ActionCentral : MonoBehaviour
	{
		private const string TAG = "ActionCentral: ";

		public delegate void OnActionReceivedDelegate(GameAction action);
		public OnActionReceivedDelegate _OnActionReceived;

		private readonly List<GameAction> _Actions = new List<GameAction>();

		#region Functions
		public void DoAction(GameAction action)
		{
			action.OnReceived(this);
		}

		/// <summary>
		/// Called by the action once it knows its receiver.
		/// </summary>
		public void OnActionReceived(GameAction action)
		{
			if (!action.IsDone && !_Actions.Contains(action))
			{
				_Actions.Add(action);
			}

			if (_OnActionReceived != null)
			{
				_OnActionReceived(action);
			}
		}

		/// <summary>
		/// The first active action of the type, or null.
		/// </summary>
		public T GetActiveAction<T>() where T : GameAction
		{
			for (int i = 0; i < _Actions.Count; i++)
			{
				T action = _Actions[i] as T;
				if (action != null && action.Active)
				{
					return action;
				}
			}

			return null;
		}

		public void GetActiveActions<T>(List<T> result) where T : GameAction
		{
			result.Clear();

			for (int i = 0; i < _Actions.Count; i++)
			{
				T action = _Actions[i] as T;
				if (action != null && action.Active)
				{
					result.Add(action);
				}
			}
		}

		public void FinishActiveAction<T>(object finisher) where T : GameAction
		{
			T action = GetActiveAction<T>();

			if (action != null)
			{
				action.Finish(finisher);
			}
		}
		#endregion

		void Update()
		{
			// A copy, since an update can give new actions to this central.
			GameAction[] actions = _Actions.ToArray();

			for (int i = 0; i < actions.Length; i++)
			{
				if (actions[i].Active)
				{
					actions[i].Update();
				}
			}

			_Actions.RemoveAll(a => a.IsDone);
		}
	}
}
