using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The cannoneer building on the military base: bound to its building data, Enter opens its building screen and
	/// Info the building info screen.
	/// </summary>
	public class MilitaryBaseBuildingCannoneer : MilitaryBaseBuilding
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingCannoneer: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private static MilitaryBaseBuildingCannoneer _Instance;

		#endregion // Fields -> Private

		#region Properties -> Public

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get { return GameData.Get().CannoneerBuildingDataHandler; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		/// <summary>
		/// The first cannoneer building that ran Awake; null until then.
		/// </summary>
		public static MilitaryBaseBuildingCannoneer Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenCannoneer.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		/// <summary>
		/// A second cannoneer building keeps its object but skips the building setup.
		/// </summary>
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
