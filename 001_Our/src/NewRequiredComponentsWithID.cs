using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Finds the child parts of a screen or widget by string ID: a part is a component of the
	/// asked type on an object named with the ID, in this object's hierarchy (inactive objects
	/// included). Results are cached per ID and type.
	/// A part that is not there (a placeholder prefab) is created blank as a child named with the
	/// ID, so the owner still works; an empty ID means "no part" and gives null.
	/// </summary>
	[DisallowMultipleComponent]
	public class NewRequiredComponentsWithID : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "NewRequiredComponentsWithID: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		Dictionary<string, List<Component>> _Registered = new Dictionary<string, List<Component>>();

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static ComponentType GetRegisteredComponent<ComponentType>(Component owner, string componentID) where ComponentType : Component
		{
			return owner.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<ComponentType>(componentID);
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		public void RegisterComponent<ComponentType>(string componentID) where ComponentType : Component
		{
			GetRegisteredComponents<ComponentType>(componentID);
		}

		public ComponentType GetRegisteredComponent<ComponentType>(string componentID) where ComponentType : Component
		{
			List<ComponentType> components = GetRegisteredComponents<ComponentType>(componentID);
			return components.Count > 0 ? components[0] : null;
		}

		public List<ComponentType> GetRegisteredComponents<ComponentType>(string componentID) where ComponentType : Component
		{
			List<ComponentType> result = new List<ComponentType>();

			if (componentID.IsEmptyOrNull()) {
				return result;
			}

			string key = componentID + "|" + typeof(ComponentType).FullName;
			List<Component> components;

			// A cached part destroyed since is looked up again.
			if (!_Registered.TryGetValue(key, out components) || components.Exists(c => c == null)) {
				components = FindComponents<ComponentType>(componentID);
				_Registered[key] = components;
			}

			components.ForEach(c => result.Add((ComponentType)c));
			return result;
		}

		#endregion // Methods -> Public

		#region Methods -> Private

		private List<Component> FindComponents<ComponentType>(string componentID) where ComponentType : Component
		{
			List<Component> components = new List<Component>();

			foreach (GameObject part in gameObject.FindAllGameObjects(componentID, true)) {
				ComponentType component = part.GetComponent<ComponentType>();

				if (component != null) {
					components.Add(component);
				}
			}

			if (components.Count == 0) {
				ComponentType blank = CreateBlankComponent<ComponentType>(componentID);

				if (blank != null) {
					components.Add(blank);
				}
			}

			return components;
		}

		private ComponentType CreateBlankComponent<ComponentType>(string componentID) where ComponentType : Component
		{
			if (typeof(ComponentType).IsAbstract) {
				Debug.LogError(TAG + "Missing component \"{0}\" with ID \"{1}\" on \"{2}\" cannot be created blank!".Format_(typeof(ComponentType).Name, componentID, name), this);
				return null;
			}

			Debug.LogWarning(TAG + "Missing component \"{0}\" with ID \"{1}\" on \"{2}\": created blank.".Format_(typeof(ComponentType).Name, componentID, name), this);

			GameObject part = new GameObject(componentID, typeof(RectTransform));
			part.transform.SetParent(transform, false);

			if (typeof(Transform).IsAssignableFrom(typeof(ComponentType))) {
				return part.transform as ComponentType;
			}

			return part.AddComponent<ComponentType>();
		}

		#endregion // Methods -> Private
	}
}
