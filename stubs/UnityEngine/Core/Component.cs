// Stand-in for Unity's engine (UnityEngine.Component): a part of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _GameObject;

		public GameObject gameObject { get { return _GameObject; } }
		public Transform transform { get { return _GameObject?.transform; } }
		public override string name { get { return _GameObject != null ? _GameObject.name : base.name; } set { if (_GameObject != null) _GameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return _GameObject.CompareTag(t); }

		public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _GameObject.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }

		internal override void DestroyNow()
		{
			if (_Destroyed) return;
			// Destroying a Transform removes its whole GameObject in this stub, unlike Unity,
			// which refuses to destroy a Transform and logs an error.
			if (this is Transform) { _GameObject.DestroyNow(); return; }
			Engine.DestroyComponent(this);
			_Destroyed = true;
			_GameObject._Components.RemoveAll(x => ReferenceEquals(x, this));
		}
	}
}
