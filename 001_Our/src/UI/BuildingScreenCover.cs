using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The cover institute's screen: the list of cover types, each cover created from it; the
	/// cover shown in its status is the one set on the screen.
	/// </summary>
	public class BuildingScreenCover : BuildingScreenCoverBase
	{
		#region Constants -> Private

		private const string TAG = "BuildingScreenCover: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private static BuildingScreenCover _Instance;

		#endregion // Fields -> Private

		#region Properties -> Public

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return GameData.Get().CoverBuildingDataHandler; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		public static BuildingScreenCover Get()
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
