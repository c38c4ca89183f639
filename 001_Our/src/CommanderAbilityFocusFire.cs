using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class CommanderAbilityFocusFire : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilityFocusFire: ";

		[SerializeField]
		protected GameObject _IndicatorPrefab;

		protected GameObject _IndicatorPrefabInstance;
		protected IDamageReceiver _Target;
		protected float _TimeLeft;

		protected static CommanderAbilityFocusFire _CurrentlyActiveFocusFire;

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get { return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._FocusFire.GameDataID; }
		}

		public CommanderAbilityDataFocusFire.AbilityProperties FocusFireProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataFocusFire.AbilityProperties; }
		}

		protected override void OnExecute(List<GridCell> affectedCells)
		{
			GridCell cell = null;

			// Base on effects on all cells let's find a target:
			foreach (GridCell targetCell in affectedCells)
			{
				if (targetCell.HasTurret())
				{
					_Target = targetCell.TurretLayer.Occupiers[0];
					cell = targetCell;
				}
				else if (targetCell.HasPowerSupply())
				{
					_Target = targetCell.PowerSupplyLayer.Occupiers[0];
					cell = targetCell;
				}
			}

			// Do nothing and delete the ability tile if no target is found.
			if (_Target == null)
			{
				Debug.LogWarning("CommanderAbilityFocusFire: No suitable target found!");
				Destroy(gameObject);
				return;
			}

			// Finish the previously active focus fire ability, if any.
			if (_CurrentlyActiveFocusFire != null)
			{
				// Only one focus fire at a time: the previous one is ended, clearing the priority
				// target and its own object.
				_CurrentlyActiveFocusFire.ForceFinishAbility();
			}

			// Tag this one as active.
			_CurrentlyActiveFocusFire = this;

			// Spawn indicator object above the chosen grid cell.
			SpawnTargetIndicator(cell);

			// Set target selector priority target.
			TargetSelector.PriorityTarget = _Target as MonoBehaviour;

			// Mark this one for deletion.
			Invoke("OnDurationExpired", FocusFireProperties._Duration);
		}

		private void SpawnTargetIndicator(GridCell cell)
		{
			Vector3 worldPos = cell.GetWorldPos();
			// Moves the indicator half a cell back along Z from the cell position.
			worldPos.z -= Grid.GetActiveGrid().CellInfo.CellWorldSizeZ * 0.5f;

			// Spawn target location indicator.
			GameObject targetIndicatorObject = Instantiate(_IndicatorPrefab);
			targetIndicatorObject.transform.parent = transform;
			targetIndicatorObject.transform.Reset();
			targetIndicatorObject.transform.position = worldPos;
		}

		protected void ForceFinishAbility()
		{
			// Cancels the pending OnDurationExpired so it does not run a second time after this
			// one.
			CancelInvoke();
			OnDurationExpired();
		}

		protected void OnDurationExpired()
		{
			// Clears the shared priority target and static slot unconditionally, so this must only
			// run for the currently active instance.
			TargetSelector.PriorityTarget = null;
			_CurrentlyActiveFocusFire = null;
			Destroy(_IndicatorPrefabInstance);
			Destroy(gameObject);
		}
	}
}
