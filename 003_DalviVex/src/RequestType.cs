namespace DalviVex
{
	/// <summary>
	/// Message ids of the user service requests.
	/// </summary>
	internal enum RequestType
	{
		CreateUser = 1,
		AuthenticateUser = 2,
		RegisterAndAuthenticateUser = 3,
		DeleteUser = 4,
		LinkUser = 5,
		UnlinkUser = 6,
		SetUserName = 7,
		GetUserName = 8,
		QuerySession = 9,
		RefreshSession = 10
	}
}
