namespace Our
{
	/// <summary>
	/// The reminders the game schedules when it is left; each has one entry in the notification
	/// collection.
	/// </summary>
	public enum NotificationType
	{
		BuildingUpgradeOrConstructionCompleted,
		AllSoldiersHealed,
		AllCoverConstructionsFinished,
		ScrapYardMissionCompleted,
		ScrapYardResourceIsFull,
	}
}
