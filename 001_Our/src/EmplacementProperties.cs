namespace Our
{
	/// <summary>
	/// Power generator property slots in the value list filled by GetPropertyValues; each value is
	/// the index of the matching EmplacementDataHandlerBase.PropertyType.
	/// </summary>
	public enum EmplacementProperties
	{
		Range = 2,
		Power = 3,
	}
}
