// Stand-in for the Unity engine's UnityEngine.Events.UnityEvent family: listeners added at run time, invoked in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		internal readonly List<System.Delegate> _Listeners = new List<System.Delegate>();

		protected void Add(System.Delegate call) { if (call != null) _Listeners.Add(call); }

		//! A copy, so a listener may add or remove listeners while the event runs.
		protected System.Delegate[] Calls() { return _Listeners.ToArray(); }

		public void RemoveAllListeners() { _Listeners.Clear(); }
	}

	[System.Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (UnityAction call in Calls()) call(); }
	}

	[System.Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
	}
}
