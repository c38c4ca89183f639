namespace DalviVex
{
	/// <summary>
	/// Data read from the cloud: the key asked for (or the user id) and its value.
	/// </summary>
	public delegate void DataCallback(string key, string data);
}
