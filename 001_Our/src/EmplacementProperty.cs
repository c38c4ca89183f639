namespace Our
{
	/// <summary>
	/// Turret and trap property slots in the value list filled by GetPropertyValues; each value is
	/// the index of the matching EmplacementDataHandlerBase.PropertyType.
	/// </summary>
	public enum EmplacementProperty
	{
		DAMAGE = 1,
		RANGE = 2,
		REQUIRED_POWER = 3,
		RETARGETING_INTERVAL_SEC = 9,
	}
}
