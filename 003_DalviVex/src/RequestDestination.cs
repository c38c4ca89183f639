namespace DalviVex
{
	/// <summary>
	/// The cloud service a request is meant for.
	/// </summary>
	internal enum RequestDestination
	{
		USER_SERVICE = 3
	}
}
