using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A unit the player can take to a mission (a soldier or a cover kind), in an item selection
	/// screen: how many are left and what one costs in command points.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SpawnableUnitGuiData : GuiDataComponentBase
	{
		#region Constants -> Private

		private const string TAG = "SpawnableUnitGuiData: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _RemainingUnitsTextComponentID = "remaining_units_text";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _CommandPointsCostTextComponentID = "command_points_cost_text";

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public IPlayerSpawnableUnit SpawnableUnit
		{
			get { return Data as IPlayerSpawnableUnit; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public override bool CheckDataValidity(object data)
		{
			return data == null || data is IPlayerSpawnableUnit;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void RebuildGUI()
		{
			if (SpawnableUnit != null) {
				GetRegisteredComponentWithID<Text>(_RemainingUnitsTextComponentID).text = SpawnableUnit.RemainingUnits.ToString();
				GetRegisteredComponentWithID<Text>(_CommandPointsCostTextComponentID).text = SpawnableUnit.SpawnableUnitCommandsPointCost.ToString();
			}
		}

		#endregion // Methods -> Protected
	}
}
