/*
 * Names seven JSON node kinds, each pinned to an integer 1 through 7.
 */
namespace UTNotifications
{
	public	enum JSONBinaryTag
	{
		Array			=	1,
		Class			=	2,
		Value			=	3,
		IntValue		=	4,
		DoubleValue		=	5,
		BoolValue		=	6,
		FloatValue		=	7,
	}
}
