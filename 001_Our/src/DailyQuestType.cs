namespace Our
{
	/// <summary>
	/// What a daily quest counts. The quest type icons are indexed by this order.
	/// </summary>
	public enum DailyQuestType
	{
		DestroyEmplacement,
		HealSoldier,
		ConstructCover,
		Upgrade,
		Boost,
		RetrainSkill,
		UseSpecialAbility,
		FinishCampaignMission,
		FinishMultiplayerMission,
		TestDefenceMission,
	}
}
