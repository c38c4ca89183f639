/*
 * Linear-search helpers over any sequence that stop at the first element the predicate accepts.
 * Find without out reports a miss as default(T), while the out overload also returns whether
 * anything matched.
 */
using System.Collections.Generic;

namespace Our
{
	public static class IEnumerableExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "IEnumerableExtensions: ";
		#endregion


		#region Public / Instance Methods
		public static T Find<T>(this IEnumerable<T> collection, System.Predicate<T> match)
		{
			T result;
			collection.Find(match, out result);

			return result;
		}


		public static bool Find<T>(this IEnumerable<T> collection, System.Predicate<T> match, out T result)
		{
			bool found = false;
			// An out parameter must be set on every path, so a miss leaves default(T).
			result = default(T);

			foreach (var item in collection)
			{
				if (match(item))
				{
					result = item;
					found = true;
					break;
				}
			}

			return found;
		}


		public static bool Contains<T>(this IEnumerable<T> collection, System.Predicate<T> match)
		{
			bool found = false;

			foreach (var item in collection)
			{
				if (match(item))
				{
					found = true;
					break;
				}
			}

			return found;
		}
		#endregion
	}
}
