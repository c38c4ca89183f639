// Stand-in for Unity's engine (UnityEngine.GameObject): holds components and a Transform; activation drives Awake/OnEnable/OnDisable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _Components = new List<Component>();
		internal bool _ActiveSelf = true;
		internal bool _DontDestroy;
		internal bool _IsAsset;
		Transform _Transform;

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_IsAsset = Engine._CreatingAsset;
			_Transform = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
			_Transform._GameObject = this;
			_Components.Add(_Transform);
			Engine.Register(this);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return _Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any string is compared here; Unity logs an error when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }
		public bool activeSelf { get { return _ActiveSelf; } }
		public bool activeInHierarchy { get { return !_IsAsset && !_Destroyed && _ActiveSelf && (_Transform.parent == null || _Transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_ActiveSelf == value) return;
			_ActiveSelf = value;
			Engine.RefreshActive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			// Only the first type a RequireComponent names is added here; Unity adds each of the
			// types the attribute names.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(_Transform is RectTransform)) _Transform = _Transform.ReplaceWith(new RectTransform());
				return _Transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c._GameObject = this;
			Serialized.InitDefaults(c);
			_Components.Add(c);
			if (activeInHierarchy) Engine.Activate(c);
			return c;
		}

		internal static bool Searchable(GameObject go)
		{
			if (!go._IsAsset) return go.activeInHierarchy;
			for (Transform t = go.transform; t != null; t = t.parent) if (!t.gameObject._ActiveSelf) return false;
			return true;
		}

		internal IEnumerable<Component> Live(Type type) { return _Components.Where(c => !c._Destroyed && type.IsInstanceOfType(c)); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Live(type).FirstOrDefault(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Live(type).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !Searchable(go)) return;
			found.AddRange(go.Live(type));
			foreach (Transform child in go.transform._Children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!Searchable(t.gameObject)) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
		public static GameObject Find(string name) { return Engine.Find(name); }

		internal override void DestroyNow()
		{
			if (_Destroyed) return;
			Engine.Deactivate(this, true);
			// As in Unity, every component gets its OnDestroy while its siblings still stand; then they go.
			Component[] components = _Components.Where(c => !(c is Transform)).ToArray();
			foreach (Component c in components) Engine.DestroyComponent(c);
			foreach (Component c in components) c.DestroyNow();
			foreach (Transform child in transform._Children.ToArray()) child.gameObject.DestroyNow();
			transform.Detach();
			_Transform._Destroyed = true;
			_Destroyed = true;
			Engine.Unregister(this);
		}
	}
}
