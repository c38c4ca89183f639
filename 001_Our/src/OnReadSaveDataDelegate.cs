namespace Our
{
	/// <summary>
	/// The read save, or null when the result is not OK.
	/// </summary>
	public delegate void OnReadSaveDataDelegate( DalviVex.GCRetCode result, JsonSaveData data );
}
