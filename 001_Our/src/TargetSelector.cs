using UnityEngine;

namespace Our
{
	/// <summary>
	/// Chooses what a unit shoots at: the closest living target of the other side within its range in
	/// cells; the player's soldiers take the priority target (the commander's focus fire) first when
	/// it is in range.
	/// </summary>
	public static class TargetSelector
	{
		private const string TAG = "TargetSelector: ";

		public static MonoBehaviour PriorityTarget { get; set; }

		public static MonoBehaviour SelectTarget(MonoBehaviour shooter, Team targetTeam, int minRange, int maxRange)
		{
			if (targetTeam == Team.Enemy && IsValidTarget(shooter, PriorityTarget, minRange, maxRange))
			{
				return PriorityTarget;
			}

			MonoBehaviour best = null;
			int bestDistance = int.MaxValue;

			foreach (MonoBehaviour candidate in GetCandidates(targetTeam))
			{
				if (IsValidTarget(shooter, candidate, minRange, maxRange))
				{
					int distance = GridUtils.CalcCellDistance(shooter, candidate);
					if (distance < bestDistance)
					{
						best = candidate;
						bestDistance = distance;
					}
				}
			}

			return best;
		}

		private static bool IsValidTarget(MonoBehaviour shooter, MonoBehaviour target, int minRange, int maxRange)
		{
			IDamageReceiver receiver = target as IDamageReceiver;
			if (target == null || receiver == null || !receiver.IsAlive() || !target.isActiveAndEnabled)
			{
				return false;
			}

			int distance = GridUtils.CalcCellDistance(shooter, target);
			return distance >= minRange && distance <= maxRange;
		}

		/// <summary>
		/// The defenders' side holds the enemy soldiers, turrets, power supplies and the objectives
		/// the player attacks; the player's side its soldiers.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<MonoBehaviour> GetCandidates(Team team)
		{
			SoldierManager soldierManager = SoldierManager.Get();
			if (soldierManager != null)
			{
				foreach (Soldier soldier in soldierManager.AllSoldiers)
				{
					if (soldier != null && soldier.Team == team)
					{
						yield return soldier;
					}
				}
			}

			if (team != Team.Enemy)
			{
				yield break;
			}

			foreach (TurretBase turret in Object.FindObjectsOfType<TurretBase>())
			{
				yield return turret;
			}

			foreach (PowerGeneratorBase generator in Object.FindObjectsOfType<PowerGeneratorBase>())
			{
				yield return generator;
			}

			foreach (DestructableObjective objective in Object.FindObjectsOfType<DestructableObjective>())
			{
				if (objective._ForTeam == Team.Friendly)
				{
					yield return objective;
				}
			}
		}
	}
}
