namespace Our
{
	/// <summary>
	/// The side a unit, cover point or objective belongs to: the player's (Friendly), the
	/// defender's (Enemy), or nobody's.
	/// </summary>
	public enum Team
	{
		Friendly,
		Enemy,
		Neutral
	}
}
