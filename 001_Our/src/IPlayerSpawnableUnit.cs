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

		/// <summary>
		/// The unit's large icon, as the battle stats of the result screen show it.
		/// </summary>
		SpriteReference SpawnableUnitBigIcon { get; }

		GameObject GetSpawnableUnitPrefab();
	}
}
