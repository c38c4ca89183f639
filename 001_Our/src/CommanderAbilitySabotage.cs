/*
 * Disables turrets and power supplies in an area. It spawns an optional particle effect at the
 * center, waits _EffectDelay seconds in a coroutine, and then gives each turret and power supply
 * found on the affected cells a static-shock effect-over-time action. After that the ability
 * destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Our
{
	public class CommanderAbilitySabotage : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilitySabotage: ";

		[SerializeField]
		private GameObject _ParticlesPrefab;
		[SerializeField]
		public GameObject _ShockParticlesPrefab;
		[SerializeField]
		private float _EffectDelay;

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get { return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._Sabotage.GameDataID; }
		}

		protected CommanderAbilityDataSabotage.AbilityProperties SabotageProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataSabotage.AbilityProperties; }
		}

		protected override void OnExecute(List<GridCell> affectedCells)
		{
			if (_ParticlesPrefab != null)
			{
				ParticleEffect particles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_ParticlesPrefab);
				particles.transform.position = GridUtils.CalculateCenter(affectedCells);
			}

			// Disable affected turrets and power supplies.
			StartCoroutine(Process(new List<GridCell>(affectedCells)));
		}

		/// <summary>
		/// Uses a private copy of the cells made in OnExecute. A cell holding both a power supply
		/// and a turret gives both of them the effect.
		/// </summary>
		private IEnumerator Process(List<GridCell> affectedCells)
		{
			yield return new WaitForSeconds(_EffectDelay);

			for (int i = 0; i < affectedCells.Count; i++)
			{
				GridCell cell = affectedCells[i];
				if (cell.HasPowerSupply())
				{
					ApplyEffect(cell.PowerSupplyLayer.GetActiveOccupier());
				}
				if (cell.HasTurret())
				{
					ApplyEffect(cell.TurretLayer.GetActiveOccupier());
				}
			}

			Destroy(gameObject);
		}

		private void ApplyEffect (ISpecialAbilityTarget target)
		{
			// Each target gets its own effect instance built from the configured disable duration
			// and the shock particle prefab, delivered through the target's ActionCentral.
			target.ActionCentral.DoAction(
				EffectOverTimeStaticShock.Create(
					SabotageProperties._DisableDuration,
					target,
					_ShockParticlesPrefab
				)
			);
		}
	}
}
