using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// What the player used in a battle: each unit kind with the number deployed, each commander
	/// ability with the number of uses (by their data handlers).
	/// </summary>
	public class BattleStats
	{
		public class UnitStats
		{
			public object _DataHandler;
			public int _DeployedCount;
		}

		public class CommanderAbilityStats
		{
			public object _DataHandler;
			public int _UsageCount;
		}

		private readonly List<UnitStats> _UnitsStats = new List<UnitStats>();
		private readonly List<CommanderAbilityStats> _CommanderAbilitiesStats = new List<CommanderAbilityStats>();

		public IEnumerable<UnitStats> UnitsStats { get { return _UnitsStats; } }

		public IEnumerable<CommanderAbilityStats> CommanderAbilitiesStats { get { return _CommanderAbilitiesStats; } }

		/// <summary>
		/// One more unit of the handler's kind deployed.
		/// </summary>
		public void AddDeployedUnit(object dataHandler)
		{
			UnitStats unitStats = _UnitsStats.Find(stats => stats._DataHandler == dataHandler);
			if (unitStats == null)
			{
				unitStats = new UnitStats() { _DataHandler = dataHandler };
				_UnitsStats.Add(unitStats);
			}
			unitStats._DeployedCount++;
		}
	}
}
