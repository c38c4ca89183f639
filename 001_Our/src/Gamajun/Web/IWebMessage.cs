namespace Gamajun.Web
{
	/// <summary>
	/// A message in the player's message list: a server news item or a war report.
	/// </summary>
	public interface IWebMessage
	{
		//! Name of the look the message list shows it with.
		string Style { get; }
		bool IsNew { get; }
		string MainText { get; }
		WebMessageType MessageType { get; }

		void MarkAsViewed();
	}
}
