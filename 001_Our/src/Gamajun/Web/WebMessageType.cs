/*
 * Kind of a message-list entry; News is the only declared value.
 */
namespace Gamajun.Web
{
	public enum WebMessageType
	{
		News,
	}
}
