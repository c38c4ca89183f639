using UnityEngine;

namespace Our
{
	/// <summary>
	/// A component's parts looked up by ID from the component itself, through its object's
	/// NewRequiredComponentsWithID.
	/// </summary>
	public static class NewRequiredComponentsWithIDExtensions
	{
		#region Constants -> Private

		private const string TAG = "NewRequiredComponentsWithIDExtensions: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		public static ComponentType GetRegisteredComponent<ComponentType>(this Component owner, string componentID) where ComponentType : Component
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<ComponentType>(owner, componentID);
		}

		#endregion // Static Methods -> Public
	}
}
