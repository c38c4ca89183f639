using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The machinegunner building on the military base: bound to its building data, Enter opens its building screen and
	/// Info the building info screen.
	/// </summary>
	public class MilitaryBaseBuildingMachinegunner : MilitaryBaseBuilding
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingMachinegunner: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private static MilitaryBaseBuildingMachinegunner _Instance;

		#endregion // Fields -> Private

		#region Properties -> Public

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get { return GameData.Get().MachineGunnerBuildingDataHandler; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		/// <summary>
		/// The first machinegunner building that ran Awake; null until then.
		/// </summary>
		public static MilitaryBaseBuildingMachinegunner Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenMachinegunner.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		/// <summary>
		/// A second machinegunner building keeps its object but skips the building setup.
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
