/*
 * Grid cell layer holding GridActor occupiers that accepts a placement only while the layer is
 * empty, whatever kind of object asks. Every CheckPlacement overload gives the same answer, taken
 * from the base IsEmpty check.
 */
using UnityEngine;

namespace Our
{
	public class CellLayerObstacle : GridCellLayerBase<GridActor>
	{
		///////////////
		// consts    //
		///////////////
		
		private const string TAG = "CellLayerObstacle: ";
		
		///////////////
		// functions //
		///////////////
		
		public override bool CheckPlacement( Cover cover )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( CoverPoint coverPoint )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( Soldier soldier )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( GridActor gridActor )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( TurretBase turret )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( PowerGeneratorBase supply )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( TrapBase trap )
		{
			return IsEmpty();
		}
		
		public override bool CheckPlacement( StandardGridObject standard )
		{
			return IsEmpty();
		}
		
		/// <summary>
		/// Returns whatever the base GetFirstOccupier yields, including its result when the layer
		/// holds nobody.
		/// </summary>
		public GridActor GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
