using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Prefab instantiation for the GUI.
	/// </summary>
	public static class OurPrefabUtils
	{
		#region Constants -> Private

		private const string TAG = "OurPrefabUtils: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		/// <summary>
		/// The copy keeps the prefab's name (no "(Clone)"), so parts found by name or ID stay
		/// found.
		/// </summary>
		public static Object Instatiate(Object original)
		{
			Object instance = Object.Instantiate(original);
			instance.name = original.name;
			return instance;
		}

		#endregion // Static Methods -> Public
	}
}
