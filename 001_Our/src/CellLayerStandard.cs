/*
 * Grid cell layer typed for StandardGridObject occupiers that, like the obstacle layer, answers
 * each CheckPlacement overload with the base IsEmpty result. Covers, soldiers, turrets, traps and
 * the rest are all refused once anything occupies the layer.
 */
using UnityEngine;

namespace Our
{
	public class CellLayerStandard : GridCellLayerBase<StandardGridObject>
	{
		///////////////
		// consts    //
		///////////////
		
		private const string TAG = "CellLayerStandard: ";
		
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
		/// Exposes the base first occupier as this layer's active one.
		/// </summary>
		public StandardGridObject GetActiveOccupier()
		{
			return GetFirstOccupier();
		}
	}
}
