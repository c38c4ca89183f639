using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The resource generator on the military base: bound to its building data, Enter opens its building screen and
	/// Info the building info screen.
	/// </summary>
	public class MilitaryBaseBuildingResourceGenerator : MilitaryBaseBuilding
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingResourceGenerator: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		private static MilitaryBaseBuildingResourceGenerator _Instance;

		#endregion // Fields -> Private

		#region Properties -> Public

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get { return GameData.Get().ResourceGeneratorDataHandler; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		/// <summary>
		/// The first resource generator that ran Awake; null until then.
		/// </summary>
		public static MilitaryBaseBuildingResourceGenerator Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenResourceGenerator.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		/// <summary>
		/// A second resource generator keeps its object but skips the building setup.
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
