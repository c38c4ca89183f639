using UnityEngine;

namespace Our
{
	/// <summary>
	/// A unit kind the player deploys in a mission (a soldier or a cover), as its data handler
	/// describes it.
	/// </summary>
	public interface IPlayerSpawnableUnit
	{
		bool IsSpawnableUnitAvailable { get; }

		int SpawnableUnitCommandsPointCost { get; }

		int RemainingUnits { get; }

		GameObject GetSpawnableUnitPrefab();
	}
}
