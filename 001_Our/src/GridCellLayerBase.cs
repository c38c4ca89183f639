using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// One kind of occupier on a grid cell (soldiers, covers, turrets, ...). By default a layer
	/// lets something be placed on its cell only while it holds nothing else.
	/// </summary>
	public class GridCellLayerBase<T> where T : class
	{
		private readonly List<T> _Occupiers = new List<T>();

		#region Properties
		public List<T> Occupiers
		{
			get { return _Occupiers; }
		}
		#endregion

		#region Functions
		public bool IsEmpty()
		{
			return _Occupiers.Count == 0;
		}

		public T GetFirstOccupier()
		{
			return IsEmpty() ? null : _Occupiers[0];
		}

		public T GetActiveOccupier()
		{
			return GetFirstOccupier();
		}

		public void AddOccupier(T occupier)
		{
			if (!_Occupiers.Contains(occupier))
			{
				_Occupiers.Add(occupier);
			}
		}

		public void RemoveOccupier(T occupier)
		{
			_Occupiers.Remove(occupier);
		}

		/// <summary>
		/// Empty, or holding only the given object (which may stay where it is).
		/// </summary>
		protected bool IsEmptyOrOnly(object occupier)
		{
			return IsEmpty() || (_Occupiers.Count == 1 && ReferenceEquals(_Occupiers[0], occupier));
		}

		public virtual bool CheckPlacement(Cover cover)
		{
			return IsEmptyOrOnly(cover);
		}

		public virtual bool CheckPlacement(CoverPoint coverPoint)
		{
			return IsEmpty();
		}

		public virtual bool CheckPlacement(Soldier soldier)
		{
			return IsEmptyOrOnly(soldier);
		}

		public virtual bool CheckPlacement(GridActor gridActor)
		{
			return IsEmptyOrOnly(gridActor);
		}

		public virtual bool CheckPlacement(TurretBase turret)
		{
			return IsEmptyOrOnly(turret);
		}

		public virtual bool CheckPlacement(PowerGeneratorBase supply)
		{
			return IsEmptyOrOnly(supply);
		}

		public virtual bool CheckPlacement(TrapBase trap)
		{
			return IsEmptyOrOnly(trap);
		}

		public virtual bool CheckPlacement(StandardGridObject standard)
		{
			return IsEmptyOrOnly(standard);
		}
		#endregion
	}
}
