using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Building screen about one cover type (its status and skill tree); the cover is set on the
	/// screen and its building is the cover's building.
	/// </summary>
	public class BuildingScreenCoverBase : BuildingScreenBase
	{
		#region Constants -> Private

		private const string TAG = "BuildingScreenCoverBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private CoverDataHandlerBase _CoverDataHandler;

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public virtual CoverDataHandlerBase CoverDataHandler
		{
			get { return _CoverDataHandler; }
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return CoverDataHandler.CoverBuildingHandler; }
		}

		/// <summary>
		/// The building on the base bound to this screen's building data, if there is one.
		/// </summary>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingBase.Find(BuildingDataBase) as MilitaryBaseBuilding; }
		}

		#endregion // Properties -> Public
	}
}
