namespace Our
{
	/// <summary>
	/// A building that trains one soldier type.
	/// </summary>
	public interface ISoldierBuildingDataHandler
	{
		SoldierDataHandlerBase SoldierDataHandler { get; }

		ContentLockDataHandler SkillTreeLockDataHandler { get; }
	}
}
