namespace Our
{
	/// <summary>
	/// The kinds of obstacle; an obstacle handler's GameDataTypeID is "Obstacle" plus this name.
	/// </summary>
	public enum ObstacleType
	{
		Rock,
		Barrels,
		Wreck,
	}
}
