using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The root of the GUI under which the screens sit; its RectTransform spans the screen.
	/// </summary>
	public class UIRoot : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "UIRoot: ";

		#endregion // Constants -> Private

		#region Static Fields -> Private

		static UIRoot _Instance = null;

		#endregion // Static Fields -> Private

		#region Static Methods -> Public

		public static UIRoot Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Unity Methods

		protected void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
			}
		}

		#endregion // Unity Methods
	}
}
