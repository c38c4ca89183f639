using UnityEngine;

namespace SyraTia
{
	public static class ComponentExtensions
	{
		#region Constants -> Private

		private const string TAG = "ComponentExtensions: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		/// <summary>
		/// The first component of the type on this object or on the nearest of its ancestors, or
		/// null when none has one.
		/// </summary>
		public static ComponentType GetComponentInParents<ComponentType>(this Component component) where ComponentType : Component
		{
			for (Transform current = component.transform; current != null; current = current.parent) {
				ComponentType found = current.GetComponent<ComponentType>();
				if (found != null) {
					return found;
				}
			}

			return null;
		}

		#endregion // Static Methods -> Public
	}
}
