/*
 * Exchanges the values of two variables of any type, passed by reference.
 */
namespace Our
{
	public static class CUtils
	{
		#region Public / Instance Methods
		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
		#endregion
	}
}
