using UnityEngine;
using SyraTia;

namespace Our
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
		public static ComponentType GetComponentOrInParents<ComponentType>(this Component component) where ComponentType : Component
		{
			return component.GetComponentInParents<ComponentType>();
		}

		#endregion // Static Methods -> Public
	}
}
