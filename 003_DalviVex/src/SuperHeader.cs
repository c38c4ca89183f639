namespace DalviVex
{
	/// <summary>
	/// Routing values of the request header: the message group goes in the version field and the
	/// cloud message id in the destination field, which selects the service on the server.
	/// </summary>
	internal static class SuperHeader
	{
		internal enum MessageGroup
		{
			CLOUD = 0
		}

		internal enum CloudMessageID
		{
			STORAGE_MODULE = 1,
			USER_MODULE = 3
		}
	}
}
