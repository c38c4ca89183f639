/*
 * Grid-placed object, two by two cells by default, that special abilities can target. On Start it
 * snaps to the nearest cell of the combat scene's active grid and registers as occupier across its
 * footprint if the grid accepts the placement; otherwise it logs an error and stays unregistered.
 * Each frame it hands itself and the scene controller to the shared special ability selection
 * update.
 */
using UnityEngine;
using Our;

namespace Our
{
	public class StandardGridObject : GridPlaceableObject, ISpecialAbilityTarget
	{
		/////////////////////
		// consts          //
		/////////////////////
		
		private const string TAG = "StandardGridObject: ";

		/////////////////////
		// editor settings //
		/////////////////////
		
		public int GridSizeX = 2;
		public int GridSizeY = 2;
		
		// by override or direct selection
		[SerializeField]
		protected bool _IsTargetableBySpecialAbility = true;
		
		public ActionCentral ActionCentral { get; private set; }
		
		/////////////////////
		// implementation  //
		/////////////////////
		
		// on something available, targetable by the enemy special ability
		private bool _IsTargetableByActiveAbility = false;
		/// <summary>
		/// Targetable only when both the runtime flag and the serialized
		/// _IsTargetableBySpecialAbility are true; the setter changes the runtime flag alone, so
		/// the editor setting can veto it.
		/// </summary>
		public bool IsTargetableByActiveAbility
		{
			get
			{
				return _IsTargetableByActiveAbility && _IsTargetableBySpecialAbility;
			}
			set
			{
				_IsTargetableByActiveAbility = value;
			}	
		}

		/////////////////////
		// base extension  //
		/////////////////////

		protected override void Awake()
		{	
			base.Awake();
			
			//init
			ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
		}
		
		protected override void Start()
		{
			base.Start();
			
			//update position
			Grid grid = CombatSceneController.Get().ActiveGrid;
			GridCell cell = grid.GetClosestCell( transform.position );
			if(cell != null)
			{
				// Snapping happens before the placement check, so the footprint is tested from a
				// cell position; with no closest cell, the original position is checked as it is.
				transform.position = cell.GetWorldPos();
			}
			
			bool success = grid.CheckPlacement(this, transform.position, GridSizeX, GridSizeY);
			if ( success )
			{
				grid.AddOccupier(this, transform.position, GridSizeX, GridSizeY);
			}
			else
			{
				Debug.LogError("Error placing standard grid object " + gameObject.name + " to the grid! Check if there is no obstacle!");
			}
		}
		
		/////////////////////
		// functions       //
		/////////////////////
		
		private void Update()
		{
			CombatSceneController control = CombatSceneController.Get();
			ISpecialAbilityTargetExtensions.UpdateSpecialAbilitySelection(this, control);
		}
		
		private void OnEnable() 
		{
		}
		
		private void OnDisable() 
		{
		}
		
		protected void DisableCells()
		{
		}

		protected void EnableCells()
		{
			Grid grid = GetActiveGrid();
			
			grid.EnableCells(this);
		}
		
		protected Grid GetActiveGrid()
		{
			return CombatSceneController.Get().ActiveGrid;
		}
		
		/////////////////////
		// interfaces      //
		/////////////////////
		
		public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
		{
			// Decided by the ability alone; the targetable flags above are not consulted here.
			return specialAbility.TargetStandard;
		}
		
		public override bool CheckPlacement( GridCell cell )
		{
			return cell.CheckPlacement(this);
		}
		
		public override bool IsGridObstacle()
		{
			return false;
		}
		
		public override bool IsGridCollision()
		{
			return true;
		}
		
		public override int GetGridSizeX()
		{
			return GridSizeX;
		}
		
		public override int GetGridSizeY()
		{
			return GridSizeY;
		}
		
		Transform ISpecialAbilityTarget.transform
		{
			get
			{
				return transform;
			}
		}
	}
}
