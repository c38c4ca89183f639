namespace DalviVex
{
	/// <summary>
	/// Source field of a request header: where the message comes from.
	/// </summary>
	internal enum CloudOrigin
	{
		UNTARGETED = 0xFF
	}
}
