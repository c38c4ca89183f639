/*
 * Extension helpers that search and edit a GameObject hierarchy by walking transform children.
 * Name lookups check all direct children before descending into each child in turn, while
 * FindComponent checks an object before its descendants. Getters either return the first hit or
 * add the component to the object itself. The out and ref overloads also store the result in the
 * caller's variable, and FindComponentInChildrenIfNull searches only while that variable is null.
 * Setters for layers and hide flags recurse through descendants or forward to Transform
 * extensions.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	public static class GameObjectExtensions
	{
		#region Public / Instance Methods
		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
		{
			T result = gameObject.GetComponent<T>();
			// AddComponent runs only when none is attached, so an existing component is not
			// duplicated.
			if (result == null)
				result = gameObject.AddComponent<T>();

			return result;
		}


		//! Inits with default values if component is added.
		public static T GetOrAddComponent<T>(this GameObject gameObject, out T component) where T : Component
		{
			component = gameObject.GetOrAddComponent<T>();
			return component;
		}


		public static T GetOrAddComponentInChildren<T>(this GameObject gameObject) where T : Component
		{
			// Passing true also searches inactive descendants, and the object itself is included
			// in the search.
			T[] registeredComponents = gameObject.GetComponentsInChildren<T>(true);
			T result = registeredComponents != null && registeredComponents.Length > 0 ? registeredComponents[0] : null;
			// When nothing is found, the component is added to this object, not to a child.
			if (result == null)
				result = gameObject.AddComponent<T>();

			return result;
		}


		//! Inits with default values if component is added.
		public static T GetOrAddComponentInChildren<T>(this GameObject gameObject, out T component) where T : Component
		{
			component = gameObject.GetOrAddComponentInChildren<T>();
			return component;
		}


		public static GameObject FindGameObject(this GameObject gameObject, string name)
		{
			// Direct children are checked first, so a matching child beats a deeper match under an
			// earlier sibling. The object itself is never compared.
			for (int iChild = 0; iChild < gameObject.transform.childCount; iChild++)
			{
				GameObject child = gameObject.transform.GetChild(iChild).gameObject;
				if (child.name == name)
					return child;
			}

			for (int iChild = 0; iChild < gameObject.transform.childCount; iChild++)
			{
				// Each recursive call repeats the same children-first pass one level down and
				// returns the first non-null hit.
				GameObject result = FindGameObject(gameObject.transform.GetChild(iChild).gameObject, name);
				if (result != null)
					return result;
			}

			return null;
		}


		public static GameObject FindGameObject(this GameObject gameObject, string name, bool includeParent)
		{
			GameObject result = null;

			if (gameObject != null)
			{
				// With includeParent, the object's own name takes priority over any descendant. A
				// null object gives null.
				if (includeParent && gameObject.name == name)
					result = gameObject;
				else result = gameObject.FindGameObject(name);
			}

			return result;
		}


		public static List<GameObject> FindAllGameObjects(this GameObject gameObject, string name)
		{
			return gameObject.FindAllGameObjects(name, false);
		}


		public static List<GameObject> FindAllGameObjects(this GameObject gameObject, string name, bool includeParent)
		{
			List<GameObject> result = new List<GameObject>();

			if (gameObject != null)
			{
				// Each matching descendant is added exactly once: its parent's loop adds it, and
				// the recursion into it passes includeParent false.
				if (includeParent && gameObject.name == name)
					result.Add(gameObject);

				for (int iChild = 0; iChild < gameObject.transform.childCount; iChild++)
				{
					GameObject child = gameObject.transform.GetChild(iChild).gameObject;
					if (child.name == name)
						result.Add(child);
				}


				for (int iChild = 0; iChild < gameObject.transform.childCount; iChild++)
				{
					result.AddRange(gameObject.transform.GetChild(iChild).gameObject.FindAllGameObjects(name));
				}
			}

			return result;
		}


		public static T FindComponent<T>(this GameObject gameObject) where T : Component
		{
			// The search is depth-first: the object itself, then each child's whole subtree before
			// the next sibling.
			T result = gameObject.GetComponent<T>();

			if (result != null)
				return result;

			for (int iChild = 0; iChild < gameObject.transform.childCount; iChild++)
			{
				GameObject child = gameObject.transform.GetChild(iChild).gameObject;

				result = child.FindComponent<T>();
				if (result != null)
					return result;
			}

			return null;
		}


		public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
		{
			T result = null;
			if (gameObject != null)
			{
				// A null object or no hits gives null; otherwise the first of the found components
				// is returned.
				T[] components = gameObject.GetComponentsInChildren<T>(includeInactive);
				if (components != null && components.Length > 0)
					result = components[0];
			}

			return result;
		}


		public static T FindGameObjectGetComponent<T>(this GameObject parent, string gameObjectName) where T : Component
		{
			T result = null;
			if (parent != null && gameObjectName != null)
			{
				GameObject gameObject = parent.FindGameObject(gameObjectName);
				if (gameObject != null)
					result = gameObject.GetComponent<T>();
			}

			return result;
		}


		public static T FindComponentInChildrenIfNull<T>(this GameObject parent, ref T field, string gameObjectName) where T : Component
		{
			// The lookup runs only while the cached field is null. The first call searches by name
			// and stores the hit, and later calls return the stored component without searching.
			if (field == null && parent != null)
				field = parent.FindGameObjectGetComponent<T>(gameObjectName);

			return field;
		}


		[System.Obsolete("Use Transform SetHideFlagsRecursively() extension method instead!")]
		public static void SetHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlags)
		{
			// The hide-flag overloads below are null-safe forwarders to the Transform extensions
			// named in their attributes.
			if (gameObject != null)
				gameObject.transform.SetHideFlagsRecursively(hideFlags, true, (System.Func<Transform, bool>) null);
		}


		[System.Obsolete("Use Transform AddHideFlagsRecursively() extension method instead!")]
		public static void AddHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlagsToAdd)
		{
			if (gameObject != null)
				gameObject.transform.AddHideFlagsRecursively(hideFlagsToAdd, true, null);
		}


		[System.Obsolete("Use Transform RemoveHideFlagsRecursively() extension method instead!")]
		public static void RemoveHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlagsToRemove)
		{
			if (gameObject != null)
				gameObject.transform.RemoveHideFlagsRecursively(hideFlagsToRemove, true, null);
		}


		public static void SetLayer(this GameObject gameObject, int layer, bool recursively)
		{
			if (gameObject != null)
			{
				// Each object's layer is set before its children's, and recursion passes true so
				// every descendant gets the same layer.
				gameObject.layer = layer;

				if (recursively)
				{
					Transform transform = gameObject.transform;
					for (int iChild = 0; iChild < transform.childCount; iChild++)
					{
						transform.GetChild(iChild).gameObject.SetLayer(layer, true);
					}
				}
			}
		}


		public static bool HasHideFlags(this GameObject gameObject, HideFlags hideFlagsMask)
		{
			// True only when every flag in the mask is set: a two-flag mask with only one flag
			// present gives false. An empty mask gives true for any non-null object.
			return gameObject != null && (gameObject.hideFlags & hideFlagsMask) == hideFlagsMask;
		}


		public static void SetActive(this GameObject[] gameObjects, bool active)
		{
			if (gameObjects != null)
			{
				for (int iGameObject = 0; iGameObject < gameObjects.Length; iGameObject++)
				{
					GameObject gameObject = gameObjects[iGameObject];
					// Null entries are skipped.
					if (gameObject != null)
						gameObject.SetActive(active);
				}
			}
		}
		#endregion
	}
}
