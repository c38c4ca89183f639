using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The base's row of action buttons (tech tree, settings, intelligence, ...), opened by the
	/// MilitaryBaseController in the base mode. Each button is its own component under this screen.
	/// </summary>
	public class MilitaryBaseActionButtonsScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseActionButtonsScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private static MilitaryBaseActionButtonsScreen _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static MilitaryBaseActionButtonsScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Unity Methods

		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		#endregion // Unity Methods
	}
}
