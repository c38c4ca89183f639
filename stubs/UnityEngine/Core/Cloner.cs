// Stand-in for Unity's engine: Object.Instantiate, a copy of an object (a GameObject with its children and components,
// their serialized fields copied; references inside the copied hierarchy point at the copies).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				copy.name = so.name + "(Clone)";
				map[so] = copy;
				Serialized.CopyFields(so, copy, map);
				Engine.InitScriptableObject(copy);
				return copy;
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Any object that is neither a GameObject, a component nor a ScriptableObject is
				// copied memberwise in this stub, so its reference fields stay shared with the
				// original; Unity instead duplicates the object's own data.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy._ID = new Object()._ID;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyObject(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var p in pairs) Serialized.CopyFields(p.Key, p.Value, map);
			foreach (var p in map) if (p.Key is GameObject g && g != source) ((GameObject)p.Value)._ActiveSelf = g._ActiveSelf;
			if (parent != null) root.transform.SetParent(parent, false);
			if (worldPositionStays) { root.transform.position = source.transform.position; root.transform.rotation = source.transform.rotation; }
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			root.SetActive(source._ActiveSelf);
			return map[original];
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go._ActiveSelf = false;
			go.layer = source.layer;
			go.tag = source.tag;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			Transform from = source.transform, to = go.transform;
			map[from] = to;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			if (from is RectTransform rf && to is RectTransform rt)
			{
				rt.anchorMin = rf.anchorMin; rt.anchorMax = rf.anchorMax; rt.pivot = rf.pivot; rt.sizeDelta = rf.sizeDelta;
			}
			foreach (Component c in source._Components)
			{
				if (c is Transform || c._Destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy)._Enabled = b._Enabled;
				go._Components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in from._Children)
				CopyObject(child.gameObject, map, pairs).transform.SetParent(to, false);
			return go;
		}
	}
}
