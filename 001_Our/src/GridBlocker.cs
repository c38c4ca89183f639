/*
 * Grid object that switches off the cells under it while enabled and switches them back on when
 * disabled, through the combat scene's active grid. Its footprint is GridSizeX by GridSizeY cells
 * at its own position, and it reports itself as a collision but not as an obstacle.
 */
using UnityEngine;
using Our;

namespace Our
{
	public class GridBlocker : GridPlaceableObject
	{
		/////////////////////
		// consts          //
		/////////////////////
		
		private const string TAG = "GridBlocker: ";
		
		/////////////////////
		// editor settings //
		/////////////////////
		
		public int GridSizeX = 1;
		public int GridSizeY = 1;
		
		/////////////////////
		// implementation  //
		/////////////////////

		private void OnEnable() 
		{
			DisableCells();
		}
		
		private void OnDisable() 
		{
			EnableCells();
		}
		
		protected void EnableCells()
		{
			Grid grid = GetActiveGrid();
			
			grid.EnableCells(this);
		}
		
		protected void DisableCells()
		{
			Grid grid = GetActiveGrid();
			
			// Disabling passes the position and both sizes; re-enabling passes only the blocker
			// itself.
			grid.DisableCells(this, transform.position, GridSizeX, GridSizeY);
		}
		
		/// <summary>
		/// Used on both enable and disable, so a combat scene controller with an active grid must
		/// exist at those moments.
		/// </summary>
		private Grid GetActiveGrid()
		{
			return CombatSceneController.Get().ActiveGrid;
		}
		
		//////////////////////
		// interfaces       //
		//////////////////////
		
		private void OnDrawGizmosSelected()
		{
			// Translucent black slab sized from the transform scale, not from GridSizeX and
			// GridSizeY, drawn only while the object is selected.
			Gizmos.color = new Color( 0, 0, 0, 0.25f );
			
			Gizmos.DrawCube( transform.position, new Vector3( transform.localScale.x, 0.1f, transform.localScale.z ) );
		}
		
		public override bool CheckPlacement( GridCell cell )
		{
			return GridCell.DefaultCheckPlacement(cell);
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
	}
}
