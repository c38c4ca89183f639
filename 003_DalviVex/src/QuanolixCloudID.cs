namespace DalviVex
{
	/// <summary>
	/// Identifiers of this application on the cloud, sent in every request header.
	/// </summary>
	internal static class QuanolixCloudID
	{
		public const ushort AppRef = QuanolixCloudConfiguraion._ApplicationReference;
	}
}
