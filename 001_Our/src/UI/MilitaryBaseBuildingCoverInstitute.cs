using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The cover institute on the military base: bound to its building data, Enter opens its building screen
	/// (BuildingScreenCover, which finds this building by its data) and Info the building info screen.
	/// </summary>
	public class MilitaryBaseBuildingCoverInstitute : MilitaryBaseBuilding
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingCoverInstitute: ";

		#endregion // Constants -> Private

		#region Properties -> Public

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get { return GameData.Get().CoverBuildingDataHandler; }
		}

		#endregion // Properties -> Public

		#region Methods -> Protected

		protected override void OnEnterButtonClicked()
		{
			BuildingScreenCover.Get().OpenScreen();
		}

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		#endregion // Methods -> Protected
	}
}
