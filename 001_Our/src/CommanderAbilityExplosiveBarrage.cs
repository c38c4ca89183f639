/*
 * Runs a bombing run over a block of grid cells. OnExecute finds the bounding box of the affected
 * cells and walks its columns from highest X to lowest. For each column it picks random rows and
 * schedules a bomb effect and then a damage pass on the shared ActionScheduler. It also starts a
 * plane shadow crossing the camera view, which Update moves each frame. Once the later of the last
 * column's delay and the shadow's travel time has passed, plus 0.1 s, the ability's own GameObject
 * is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class CommanderAbilityExplosiveBarrage : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilityExplosiveBarrage: ";

		[SerializeField]
		[Tooltip("Prefab of bomb; will be spawned on damaged grid cell.")]
		private GameObject _BombParticlePrefab;

		// Direction of plane shadow movement. Should be set to something that is sure to go through the scene
		// (possibly with a margin that is equal to the width of plane shadow).
		private readonly Vector3 _PlaneShadowMovementDirection = Vector3.right;

		[SerializeField]
		[Tooltip("Configuration of plane shadow - an object which is moved from left to right through affected area when this ability is spawned.")]
		private PlaneShadow _PlaneShadow = new PlaneShadow();

		[SerializeField]
		[Tooltip("Delay between activation of this ability and first attack (when the bomb particle is spawned). [s]")]
		private float _FirstAttackDelay = 1.0f;

		[SerializeField]
		[Tooltip("Delay between next collumn attack is started after previous column starts. [s]")]
		private float _NextColumnAttackDelay = 0.25f;

		[SerializeField]
		[Tooltip("Additional random delay to single attack. [s]")]
		private FloatRange _SingleAttackRandomDelay = new FloatRange(-0.1f, 0.1f);

		[SerializeField]
		[Tooltip("Delay between cell attack (when bomb particle is spawned) and actual damage calculation. [s]")]
		private float _DamageCalcDelay = 0.25f;

		[SerializeField]
		[Tooltip("If checked, row in a column won't be selected for attack if same row was selected in previous column.")]
		private bool _SelectUniqueRowInColumn = true;

		[SerializeField]
		[Tooltip("How many cells in a column are attacked by bomb in single column.")]
		private int _AttackedRowsInColumnCount = 1;

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get { return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._ExplosiveBarrage.GameDataID; }
		}

		protected CommanderAbilityDataExplosiveBarrage.AbilityProperties ExplosiveBarrageProperties
		{
			// The `as` cast yields null when the handler's current properties are of another type,
			// so ApplyDamage would fail on the member access.
			get { return CommanderAbilityProperties as CommanderAbilityDataExplosiveBarrage.AbilityProperties; }
		}

		/// <summary>
		/// With an empty cell list the bounds stay at int.MaxValue/int.MinValue, both loops run
		/// zero times and no attack is scheduled, but the finish is still scheduled.
		/// </summary>
		protected override void OnExecute (List<GridCell> affectedCells)
		{

			// Calc range of attack.
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			// Bounds example: cells at X 2..4 and Y 0..2 give minX 2, maxX 4, minY 0, maxY 2;
			// every row in that Y range is a candidate, even if the list has holes.
			for (int i = 0; i < affectedCells.Count; i++)
			{
				GridCell cell = affectedCells[i];
				minX = Mathf.Min(minX, cell.CellIndexX);
				maxX = Mathf.Max(maxX, cell.CellIndexX);
				minY = Mathf.Min(minY, cell.CellIndexY);
				maxY = Mathf.Max(maxY, cell.CellIndexY);
			}

			// Get list of possible Y indices.
			List<int> yIndices = new List<int>();
			for (int yIndex = minY; yIndex <= maxY; yIndex++)
				yIndices.Add(yIndex);

			ActionScheduler scheduler = ActionScheduler.Get();

			Grid grid = CombatSceneController.Get().ActiveGrid;

			// These two lists trade places after every column, so lastSelectedRows always holds
			// the rows picked for the column just processed.
			List<int> lastSelectedRows = new List<int>();
			List<int> selectedRows = new List<int>();

			// With defaults, columns 4, 3, 2 start at 1.0, 1.25 and 1.5 s, and each bomb is
			// jittered by a random value in -0.1..0.1 s.
			float delay = _FirstAttackDelay;

			// Schedule all attacks.
			for (int actualX = maxX; actualX >= minX; actualX--)
			{
				selectedRows.Clear();

				// With three candidate rows and one attack per column, a column that hit row 1
				// leaves {0, 2} for the next. With a single row, every second column gets an empty
				// list and is skipped, which then clears the memory for the column after it.
				if (_SelectUniqueRowInColumn)
				{
					yIndices.ForEach(y => {
						if (!lastSelectedRows.Contains(y))
						{
							selectedRows.Add(y);
						}
					});
				}
				else
				{
					selectedRows.AddRange(yIndices);
				}

				// Get selected rows - explicitly use clamping so we never exceed the actual cell count.
				ListExtensions.Shuffle(selectedRows);
				selectedRows.SetSize(Mathf.Min(_AttackedRowsInColumnCount, selectedRows.Count));

				// Schedule bomb effect and damage application for each selected cell.
				for (int j = 0; j < selectedRows.Count; j++)
				{
					int actualY = selectedRows[j];
					// `cell` is declared inside the loop body, so each lambda below captures its
					// own cell rather than the last one.
					GridCell cell = grid.GetCell(actualX, actualY);

					// Both actions share one jittered time, so damage always follows its own bomb
					// by exactly _DamageCalcDelay (0.25 s by default).
					float totalDelay = delay + _SingleAttackRandomDelay.Random();

					// Bomb effect.
					scheduler.ScheduleAction(() => SpawnBombEffect(cell), totalDelay);

					// Damage calculation.
					scheduler.ScheduleAction(() => ApplyDamage(cell), totalDelay + _DamageCalcDelay);
				}

				// Increase delay for the next iteration.
				delay += _NextColumnAttackDelay;

				// Ugly code to preserve data.
				CUtils.Swap(ref selectedRows, ref lastSelectedRows);
			}

			// Prepare plane shadow movement.
			PreparePlaneShadow(GridUtils.CalculateCenter(affectedCells));

			// Schedule target game object deletion.
			scheduler.ScheduleAction(OnFinishedAll, Mathf.Max(delay, CalcRemainingPlaneShadowMovementTime()) + 0.1f);
		}

		protected void Update ()
		{
			UpdatePlaneShadow();
		}

		/// <summary>
		/// A null prefab only skips the visual; the damage for the same cell is scheduled
		/// separately and still happens.
		/// </summary>
		private void SpawnBombEffect (GridCell cell)
		{
			if (_BombParticlePrefab != null)
			{
				ParticleEffect bombEffect = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_BombParticlePrefab);
				bombEffect.transform.position = cell.GetWorldPos();
			}
		}

		/// <summary>
		/// Full damage goes to the direct hit and damage × relative splash goes to the
		/// surroundings; for example, 100 and 0.5 give 50 splash. Targets that are gone or lack an
		/// ActionCentral are skipped.
		/// </summary>
		private void ApplyDamage (GridCell cell)
		{
			List<DamageAction> damageActions = DamageAction.ShortRangedExplosion(
				this,
				cell.GetWorldPos(),
				ExplosiveBarrageProperties._Damage,
				ExplosiveBarrageProperties._Damage * ExplosiveBarrageProperties._RelativeSplashDamage);

			for (int i = 0; i < damageActions.Count; i++)
			{
				DamageAction action = damageActions[i];
				MonoBehaviour target = action.GetTarget();

				if (target == null)
					continue;

				ActionCentral actionCentral = target.GetComponent<ActionCentral>();

				if (actionCentral != null)
				{
					actionCentral.DoAction(action);
				}
			}
		}

		/// <summary>
		/// Places the shadow at the start point and gives it a constant velocity toward the end
		/// point; without an instance, nothing moves and the remaining time reads as zero.
		/// </summary>
		private void PreparePlaneShadow (Vector3 actionCenter)
		{
			if (_PlaneShadow._Instance != null)
			{
				Vector3 startPos;
				Vector3 endPos;
				CalculateStartEndPointsOfPlaneShadow(actionCenter, out startPos, out endPos);

				_PlaneShadow._Instance.transform.position = startPos;
				_PlaneShadow._EndPosition = endPos;
				_PlaneShadow._Velocity = (endPos - startPos).normalized * _PlaneShadow._MovementSpeed;
			}
		}

		/// <summary>
		/// A ray from the action center along the movement direction is cut by the camera's
		/// leftmost and rightmost visible planes. Each end is then pushed out by half the shadow
		/// width, so the shadow enters and leaves off-screen.
		/// </summary>
		private void CalculateStartEndPointsOfPlaneShadow (Vector3 actionCenter, out Vector3 startPos, out Vector3 endPos)
		{
			CombatCameraController cameraController = CombatCameraController.Get();
			Plane leftMostPlane;
			Plane rightMostPlane;
			cameraController.CalcLeftRightMostVisiblePlanes(out leftMostPlane, out rightMostPlane);

			// Get movement bounds.
			Ray movementRay = new Ray(actionCenter, _PlaneShadowMovementDirection);
			Math3d.LinePlaneIntersection(out startPos, movementRay, leftMostPlane);
			Math3d.LinePlaneIntersection(out endPos, movementRay, rightMostPlane);

			// Add extra offsets so shadow will start out of camera view and end up of camera view.
			startPos -= _PlaneShadowMovementDirection * _PlaneShadow._Width * 0.5f;
			endPos += _PlaneShadowMovementDirection * _PlaneShadow._Width * 0.5f;
		}

		/// <summary>
		/// Distance left divided by speed; right after PreparePlaneShadow this is the full
		/// crossing, e.g. 30 units at 10 units/s gives 3 s.
		/// </summary>
		private float CalcRemainingPlaneShadowMovementTime ()
		{
			float remainingTime = 0.0f;

			if (_PlaneShadow._Instance != null)
			{
				float distance = Vector3.Distance(_PlaneShadow._Instance.transform.position, _PlaneShadow._EndPosition);
				float speed = _PlaneShadow._MovementSpeed;
				remainingTime = distance / speed;
			}

			return remainingTime;
		}

		/// <summary>
		/// Before PreparePlaneShadow the velocity is zero, so the distance never grows and nothing
		/// is destroyed. After it, the first frame that increases the distance to the end point
		/// means the shadow has passed it.
		/// </summary>
		private void UpdatePlaneShadow ()
		{
			if (_PlaneShadow._Instance != null)
			{
				float distSquared = (_PlaneShadow._Instance.transform.position - _PlaneShadow._EndPosition).sqrMagnitude;

				// Move it.
				_PlaneShadow._Instance.transform.position += _PlaneShadow._Velocity * Time.deltaTime;

				float nextDistSquared = (_PlaneShadow._Instance.transform.position - _PlaneShadow._EndPosition).sqrMagnitude;

				// Destroy if too far away.
				if (nextDistSquared > distSquared)
				{
					Destroy(_PlaneShadow._Instance);
				}
			}
		}

		private void OnFinishedAll ()
		{
			Destroy(gameObject);
		}

		[System.Serializable]
		private struct PlaneShadow
		{
			[SerializeField]
			[Tooltip("Prefab of plane shadow. It's instance's Y position will be zero and it will be moved from left side of the scene to the right side through affected area.")]
			public GameObject _Instance;

			[SerializeField]
			[Tooltip("Movement speed of plane shadow instance. [units/s]")]
			public float _MovementSpeed;

			[SerializeField]
			[Tooltip("Width of plane shadow prefab. This value is only used to calculate position where the instance should appear in order to avoid spawning it in camera view.")]
			public float _Width;

			/// <summary>
			/// Runtime-only values written by PreparePlaneShadow; they are not stored with the
			/// scene.
			/// </summary>
			[System.NonSerialized]
			public Vector3 _EndPosition;
			[System.NonSerialized]
			public Vector3 _Velocity;
		}
	}
}
