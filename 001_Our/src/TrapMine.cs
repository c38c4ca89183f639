using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// A mine: the first soldier that steps on it sets it off; after its delay it hurts every soldier
	/// on it and is gone.
	/// </summary>
	public class TrapMine : TrapBase
	{
		private const string TAG = "TrapMine: ";

		private bool _Triggered;

		protected override void OnSoldierEntered(Soldier soldier)
		{
			if (_Triggered)
			{
				return;
			}

			_Triggered = true;

			TrapMineDataHandler.TrapMineProperties properties = CachedTrapProperties as TrapMineDataHandler.TrapMineProperties;
			Invoke("Explode", properties != null ? properties._ExplosionDelaySeconds : 0.0f);
		}

		private void Explode()
		{
			List<GridCell> cells = Grid.GetActiveGrid().GetFootprint(transform.position, GetGridSizeX(), GetGridSizeY());

			if (cells != null)
			{
				var soldiers = new List<Soldier>();
				cells.ForEach(c => soldiers.AddRange(c.SoldierLayer.Occupiers));

				foreach (Soldier soldier in soldiers)
				{
					if (soldier != null && soldier.Team == Team.Friendly && soldier.IsAlive())
					{
						base.OnSoldierEntered(soldier);
					}
				}
			}

			RemoveFromGrid();
			Destroy(gameObject);
		}
	}
}
