using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// The power grid: which working generators reach a turret, and how much power it gets.
	/// </summary>
	public class PowerGeneratorManager
	{
		private const string TAG = "PowerGeneratorManager: ";

		private static PowerGeneratorManager _Instance;

		private readonly List<PowerGeneratorBase> _Generators = new List<PowerGeneratorBase>();

		public static PowerGeneratorManager Get()
		{
			if (_Instance == null)
			{
				_Instance = new PowerGeneratorManager();
			}

			return _Instance;
		}

		public void Register(PowerGeneratorBase generator)
		{
			if (!_Generators.Contains(generator))
			{
				_Generators.Add(generator);
			}
			UpdatePowerLines(generator);
		}

		public void Unregister(PowerGeneratorBase generator)
		{
			_Generators.Remove(generator);
			UpdatePowerLines(generator);
		}

		/// <summary>
		/// The power the working generators in reach give the cell.
		/// </summary>
		public int GetPowerLevel(GridCell cell)
		{
			int power = 0;

			_Generators.RemoveAll(g => g == null);
			foreach (PowerGeneratorBase generator in _Generators)
			{
				if (generator.SuppliesCell(cell))
				{
					power += generator.CachedGeneratorProperties._Power;
				}
			}

			return power;
		}

		public void UpdatePowerLines(TurretBase turret)
		{
			turret.ComputePowerLevel();
		}

		/// <summary>
		/// A generator started, stopped or moved: every turret works its power out again.
		/// </summary>
		public void UpdatePowerLines(PowerGeneratorBase generator)
		{
			CombatSceneDelegates.Get().PowerGridStateChanged();
		}
	}
}
