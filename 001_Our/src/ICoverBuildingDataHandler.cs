namespace Our
{
	/// <summary>
	/// A building that sets the level of one cover type.
	/// </summary>
	public interface ICoverBuildingDataHandler
	{
		CoverDataHandlerBase CoverDataHandler { get; }
	}
}
