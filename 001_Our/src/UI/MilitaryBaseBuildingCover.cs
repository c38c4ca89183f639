using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// A cover type's building on the military base (the small, medium or large cover): building it makes the cover
	/// available in the cover institute and each upgrade raises the cover's level, which is its building's level. It has no
	/// screen of its own (the covers are made in the cover institute): Info opens the building info screen.
	/// </summary>
	public class MilitaryBaseBuildingCover : MilitaryBaseBuilding
	{
		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingCover: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private CoverDataHandlerBase _CoverDataHandler;

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public override BuildingDataHandlerBase BaseBuildingData
		{
			get { return _CoverDataHandler.CoverBuildingHandler; }
		}

		#endregion // Properties -> Public

		#region Methods -> Protected

		protected override void OnInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
		}

		protected override void ActivateAndPrepareBuildingUI()
		{
			base.ActivateAndPrepareBuildingUI();

			SetBuildingActionsUIGameObjectActive("button_enter", false);
		}

		#endregion // Methods -> Protected
	}
}
