using System.Collections;
using UnityEngine;

namespace Our
{
	[System.Serializable]
	public class FlyingActionConfiguration
	{
		//
		// Constants
		// ---------

		private const string TAG = "FlyingActionConfiguration: ";

		//
		// Exposed member data
		// -------------------

		// Prefab of particles that will be instantiated on the Ground Hit event
		public GameObject _GroundHitParticlesPrefab = null;
		
		// Maximum length of the flying movement (units will fly up to this lenght if not stopped sooner by another object)
		public float _MaxTravelRange = 0.0f;

		// Flag that set whether there is a soldier in the grid cell and we can stop movement there (to possibly damage him)
		public bool _StoppedBySoldier = false;
		
		// Flag that set whether there is a cover in the grid cell and we can stop movement there (to possibly damage it)
		public bool _StoppedByCover = false;
		
		// Flag that set whether there is a turret in the grid cell and we can stop movement there (to possibly damage it)
		public bool _StoppedByTurret = false;
		
		// Flag that set whether there is a power generator in the grid cell and we can stop movement there (to possibly damage it)
		public bool _StoppedByPowerGenerator = false;

		/// <summary>
		/// Throw parameters passed to every FlyingAction created from this configuration.
		/// </summary>
		public ThrowConfiguration _FlyingConfiguration = new ThrowConfiguration();

		//
		// Public methods
		// --------------

		//
		// Flying
		public FlyingAction PrepareAndExecuteFlyingAction( MonoBehaviour creator, ISpecialAbilityTarget target )
		{
			//
			// Prepare and execute ( ^_^ )
			FlyingAction flyingAction = PrepareFlyingAction( creator, target );
			// The action is returned even if it was only enqueued for a soldier, which then starts
			// it from its own queue.
			ExecuteFlyingAction( flyingAction );

			return flyingAction;
		}

		public FlyingAction PrepareFlyingAction( MonoBehaviour creator, ISpecialAbilityTarget target  )
		{
			//
			// Prepare FlyingAction
			FlyingAction flyingAction = FlyingAction.Create( creator, target, FindTargetGridCell, _FlyingConfiguration );

			//
			// If target is a soldier, enqueue the action into its actions queue
			// Otherwise launch it at the utilitary unit right away
			Soldier soldierTarget = target as Soldier;
			// Soldiers run the action through their brain's queue. Other targets have it started
			// and activated immediately.
			if( soldierTarget != null )
			{
				soldierTarget.Body.Brain.EnqueueAction( flyingAction );
			}
			else
			{
				// Queue the new flying action
				target.ActionCentral.DoAction( flyingAction );

				// Enable it
				flyingAction.Activate( this );
			}
			
			return flyingAction;
		}

		public void ExecuteFlyingAction( ISpecialAbilityTarget target )
		{
			FlyingAction flyingAction;

			Soldier soldierTarget = target as Soldier;
			if( soldierTarget != null )
			{
				flyingAction = soldierTarget.Body.Brain.FlyingAction;
			}
			else
			{
				flyingAction = target.ActionCentral.GetActiveAction<FlyingAction>();
			}

			ExecuteFlyingAction( flyingAction );
		}

		public void ExecuteFlyingAction( FlyingAction flyingAction )
		{
			//
			// Attachment
			flyingAction._OnGroundHit -= SpawnGroundHitParticles;
			// Removing before adding keeps exactly one subscription, so repeated calls never spawn
			// duplicate ground-hit particles.
			flyingAction._OnGroundHit += SpawnGroundHitParticles;

			//
			// Start the flying movement
			flyingAction.StartMovement();
		}

		public void FinishFlyingAction( ISpecialAbilityTarget target )
		{
			FlyingAction flyingAction;

			Soldier soldierTarget = target as Soldier;
			if( soldierTarget != null )
			{
				flyingAction = soldierTarget.Body.Brain.FlyingAction;
			}
			else
			{
				flyingAction = target.ActionCentral.GetActiveAction<FlyingAction>();
			}

			if( flyingAction != null )
			{
				flyingAction.Finish( this );
			}
		}

		//
		// Flying movement targeting
		public GridCell FindTargetGridCell( Vector3 instigatorPosition, Vector3 targetPosition )
		{
			Grid activeGrid = CombatSceneController.Get().ActiveGrid;
			
			//
			// Get grid cells at the positions specified
			return FindTargetGridCell( activeGrid.GetClosestCell( instigatorPosition ), activeGrid.GetClosestCell( targetPosition ) );
		}

		public GridCell FindTargetGridCell( GridCell instigatorCell, GridCell targetCell )
		{
			//
			// Get cell coords increment
			int cellCoordXIncrement = MathUtils.Sign(targetCell.CellIndexX - instigatorCell.CellIndexX);
			// The sign of each axis gives a step of -1, 0 or 1, so the flight follows a straight
			// or diagonal grid line away from the instigator.
			int cellCoordYIncrement = MathUtils.Sign(targetCell.CellIndexY - instigatorCell.CellIndexY);

			//
			// Sanity check
			if( cellCoordXIncrement == 0 && cellCoordYIncrement == 0 )
			{
				Debug.LogError( TAG + "Instigator and target cell is the same!" );
				return null;
			}
			
			//
			// Trace cells by increment selected
			GridCell targetGridCell = null;

			Grid activeGrid = CombatSceneController.Get().ActiveGrid;
			// Steps start from the target's cell, not the instigator's. The float range is
			// compared per whole cell, so 2.5 allows two steps.
			for( int distance = 1; distance <= _MaxTravelRange; distance++ )
			{
				// Get new position on the grid
				int cellCoordX = targetCell.CellIndexX + cellCoordXIncrement * distance;
				int cellCoordY = targetCell.CellIndexY + cellCoordYIncrement * distance;
				
				//
				// Check if this position is a valid cell
				if( activeGrid.IsValidCellIndex(cellCoordX, cellCoordY) == false )
				{
					// Leaving the grid ends the trace. The last free cell found is kept.
					break;
				}
		
				// Enemies do not check placement since here we choose the cell we want the soldier to stop at
				GridCell nextGridCell = activeGrid.GetCell(cellCoordX, cellCoordY);

				// Each free cell becomes the new landing spot, so the unit lands at the farthest
				// reachable free cell. Blocked cells that do not stop movement are passed over.
				if( nextGridCell.DisabledByActors == false && nextGridCell.CheckPlacement( null ) == true )
				{
					targetGridCell = nextGridCell;
				}
				else if( IsMovementStoppingCell( nextGridCell ) == true )
				{
					break;
				}
			}
	
			// Only null, never the original cell, means no movement.
			if( targetGridCell == targetCell )
			{
				targetGridCell = null;
			}

			return targetGridCell;
		}

		private bool IsMovementStoppingCell( GridCell cell )
		{
			return ( _StoppedBySoldier == true && cell.HasSoldier() == true )
				|| ( _StoppedByCover == true && cell.HasCover() == true )
				|| ( _StoppedByTurret == true && cell.HasTurret() == true )
				|| ( _StoppedByPowerGenerator == true && cell.HasPowerSupply() == true );
		}

		//
		// Callbacks
		// ---------

		// On ground hit callback
		private void SpawnGroundHitParticles( FlyingAction action )
		{
			if( _GroundHitParticlesPrefab != null )
			{
				// The particles attach to the target's default effect point on impact.
				EffectsManager.Get().SpawnParticleEffect<ParticleEffect>( _GroundHitParticlesPrefab, action.Target.transform.gameObject );
			}
		}
	}
}
