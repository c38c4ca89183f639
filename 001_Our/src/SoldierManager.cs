using System.Collections.Generic;
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The soldiers in the combat scene, children of this object. New soldiers enter at their
	/// team's spawn point (this object's position when none is set); the player's count in the
	/// battle's stats.
	/// </summary>
	public class SoldierManager : GameObjectManager<Soldier, SoldierManager>
	{
		[SerializeField]
		private Transform _FriendlySpawnPoint;

		[SerializeField]
		private Transform _EnemySpawnPoint;

		public List<Soldier> AllSoldiers
		{
			get { return ObjectList; }
		}

		public Soldier SpawnSoldier(GameObject prefab, Team team)
		{
			Transform spawnPoint = team == Team.Enemy ? _EnemySpawnPoint : _FriendlySpawnPoint;
			if (spawnPoint == null)
			{
				spawnPoint = transform;
			}

			// Under this object, so that the scene's soldiers go with it, before the grid their HUD
			// buttons reach on their way out.
			GameObject spawned = Instantiate(prefab, spawnPoint.position, Quaternion.LookRotation(team == Team.Enemy ? Vector3.left : Vector3.right), transform);
			Soldier soldier = spawned.GetComponent<Soldier>();
			soldier.Team = team;
			Register(soldier);

			if (team == Team.Friendly && CombatSceneController.Get() != null)
			{
				CombatSceneController.Get().BattleStats.AddDeployedUnit(soldier.SoldierDataHandler);
			}

			return soldier;
		}
	}
}
