/*
 * Heals covers in an area. It spawns an optional particle effect at the area's center, waits
 * _EffectDelay seconds in a coroutine, then adds the configured repair amount once to each
 * distinct cover found on the affected cells. Finally it destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Our
{
	public class CommanderAbilityFieldRepairs : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilityFieldRepairs: ";

		[SerializeField]
		private GameObject _ParticlesPrefab;
		[SerializeField]
		private float _EffectDelay;

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get { return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._FieldRepairs.GameDataID; }
		}

		protected CommanderAbilityDataFieldRepairs.AbilityProperties FieldRepairsProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataFieldRepairs.AbilityProperties; }
		}

		protected override void OnExecute(List<GridCell> affectedCells)
		{
			if (_ParticlesPrefab != null)
			{
				ParticleEffect particles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_ParticlesPrefab);
				particles.transform.position = GridUtils.CalculateCenter(affectedCells);
			}

			// Collect affected covers and heal them.
			StartCoroutine(Process(new List<GridCell>(affectedCells)));
		}

		/// <summary>
		/// Works on a copy of the caller's list, so changes to that list during the wait do not
		/// affect which cells are repaired.
		/// </summary>
		private IEnumerator Process(List<GridCell> affectedCells)
		{
			yield return new WaitForSeconds(_EffectDelay);

			var covers = new List<Cover>();
			for (int i = 0; i < affectedCells.Count; i++)
			{
				GridCell cell = affectedCells[i];
				if (cell.HasCover())
				{
					// A cover can span several cells (3×3 by default), so duplicates are dropped
					// to heal each cover only once.
					covers.AddWithoutDuplicate(cell.CoverLayer.GetActiveOccupier());
				}
			}
			covers.ForEach(ApplyEffect);

			// The ability object removes itself only after healing, so destroying it earlier would
			// stop the coroutine.
			Destroy(gameObject);
		}

		private void ApplyEffect (Cover target)
		{
			// AddHealth ignores covers that are already destroyed and caps health at MaxHealth.
			target.AddHealth(FieldRepairsProperties._AmountOfRepairedHitpoints);
		}
	}
}
