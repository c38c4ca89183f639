namespace DalviVex
{
	/// <summary>
	/// Called on a successful sign-in with the server's reply data as JSON.
	/// </summary>
	public delegate void LoggedInCallback(string json);
}
