namespace Our
{
	/// <summary>
	/// The achievement categories; each category holds its tiers in the achievement map.
	/// </summary>
	public enum AchievementType
	{
		Defender,
		DemolitionDerby,
		Domination,
		EMP,
		Explorer,
		FieldMedic,
		JuniorMechanic,
		JunkyardDiver,
		LootHoarder,
		MasterEngineer,
		MasterOfArms,
		NoTimeToWaste,
		OperationConqueror,
		PennyPicker,
		PowerOutage,
		RescueOperation,
		ScrapCollector,
		TreasureKeeper,
		Warmonger,
	}
}
