// Stand-in for Unity's engine (UnityEngine.Resources): <resourcesPath>/<path>.json fills a new object's serialized fields;
// with no file a blank placeholder comes back. A prefab is an inactive asset GameObject holding the component asked for
// (or the one the file's "m_Script" names; an abstract type asked for stands for its one concrete subclass), with the child
// objects its "m_Children" list. A field of the prefab given as "./<path>" (or ".") refers to the object at that path inside the
// same prefab (its root), as a prefab's internal references do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _Loaded = new Dictionary<string, Object>();
		static GameObject _Prefab;

		internal static void ClearCache() { _Loaded.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!_Loaded.TryGetValue(path, out asset) || asset == null || !Fits(asset, systemTypeInstance))
			{
				asset = Create(path, systemTypeInstance);
				if (asset == null) return null;
				_Loaded[path] = asset;
			}
			return typeof(Component).IsAssignableFrom(systemTypeInstance) ? ((GameObject)asset).GetComponent(systemTypeInstance) : asset;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(() => Load(path, type)); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null, 1); }

		static bool Fits(Object asset, Type type)
		{
			if (typeof(Component).IsAssignableFrom(type)) return asset is GameObject go && go.GetComponent(type) != null;
			return type.IsInstanceOfType(asset);
		}

		static Object Create(string path, Type type)
		{
			string file = Path.Combine(Engine._ResourcesPath ?? "", path + ".json");
			JObject json = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : null;
			string script = (string)json?["m_Script"];
			if (script != null && (type == typeof(Object) || type == typeof(GameObject) || type.IsAssignableFrom(Engine.FindType(script) ?? typeof(void))))
				type = Engine.FindType(script) ?? type;
			string name = Path.GetFileName(path);
			if (type.IsAbstract) type = OnlySubclass(type);
			if (type == null) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				Fill(json, so);
				Engine.InitScriptableObject(so);
				return so;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				// The whole hierarchy first, then the fields, so that they may refer to any object of it.
				bool creating = Engine._CreatingAsset;
				GameObject outer = _Prefab;
				var fills = new List<KeyValuePair<JObject, Component>>();
				Engine._CreatingAsset = true;
				try
				{
					var go = new GameObject(name);
					if (type != typeof(GameObject)) fills.Add(new KeyValuePair<JObject, Component>(json, go.AddComponent(type)));
					AddChildren(json, go, fills);
					_Prefab = go;
					foreach (var fill in fills) Fill(fill.Key, fill.Value);
					return go;
				}
				finally { Engine._CreatingAsset = creating; _Prefab = outer; }
			}
			if (json == null && type == typeof(Object)) return null;
			try
			{
				var blank = (Object)Activator.CreateInstance(type, true);
				blank.name = name;
				Fill(json, blank);
				return blank;
			}
			catch (MissingMethodException) { return null; }
		}

		//! The file of an abstract type asked for holds its one concrete subclass (as Unity's asset knows its class).
		static Type OnlySubclass(Type type)
		{
			Type[] found = Engine.AllTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).ToArray();
			return found.Length == 1 ? found[0] : null;
		}

		//! A prefab's "m_Children": each a child object with its "m_Name", "m_LocalPosition" and "m_LocalEulerAngles" ([x, y, z]),
		//! the component its "m_Script" names filled from its fields, and its own "m_Children". An object's further components
		//! are its "m_Components" (each an "m_Script" and its fields).
		static void AddChildren(JObject json, GameObject parent, List<KeyValuePair<JObject, Component>> fills)
		{
			foreach (JObject component in (json?["m_Components"] as JArray ?? new JArray()))
			{
				Component added = parent.AddComponent(Engine.FindType((string)component["m_Script"]));
				if (!(added is Transform)) fills.Add(new KeyValuePair<JObject, Component>(component, added));	// a RectTransform: no fields
			}
			foreach (JObject child in (json?["m_Children"] as JArray ?? new JArray()))
			{
				var go = new GameObject((string)child["m_Name"] ?? "child");
				go.transform.SetParent(parent.transform, false);
				float[] p = child["m_LocalPosition"]?.ToObject<float[]>(), r = child["m_LocalEulerAngles"]?.ToObject<float[]>();
				if (p != null) go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
				if (r != null) go.transform.localEulerAngles = new Vector3(r[0], r[1], r[2]);
				Type script = child["m_Script"] != null ? Engine.FindType((string)child["m_Script"]) : null;
				if (script != null) fills.Add(new KeyValuePair<JObject, Component>(child, go.AddComponent(script)));
				AddChildren(child, go, fills);
			}
		}

		//! The object at "./<path>" (or ".") of the prefab being filled, as the type asked for.
		internal static Object FindInPrefab(string path, Type type)
		{
			Transform t = _Prefab == null ? null : path == "." ? _Prefab.transform : _Prefab.transform.Find(path.Substring(2));
			if (t == null) return null;
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			return typeof(Component).IsAssignableFrom(type) ? t.GetComponent(type) : null;
		}

		static void Fill(JObject json, object target)
		{
			if (json != null)
				using (JsonReader reader = json.CreateReader())
					JsonSerializer.Create(Serialized.Settings).Populate(reader, target);
			Serialized.InitDefaults(target);	// what the file left out, also of the objects it holds
		}
	}
}
