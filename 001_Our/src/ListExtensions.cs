/*
 * Helpers for lists and collections: toggling, adding without duplicates, resizing in place,
 * reading or removing the tail, shuffling, counting and order checks. Unlike the array version,
 * SetSize changes the list itself. A negative size or Last on an empty list is logged through
 * Debug instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public static class ListExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "ListExtensions: ";
		#endregion


		#region Public / Instance Methods
		public static void AddOrRemove(this IList target, object item)
		{
			// This toggles membership; Remove drops only the first equal entry.
			if (target.Contains(item))
				target.Remove(item);
			else target.Add(item);
		}


		public static int AddWithoutDuplicate(this IList target, object item)
		{
			// Count before the Add is the index the new item will get. Example: for [a, b], adding
			// c returns 2, while adding a returns 0 and leaves the list unchanged.
			int index = target.Count;
			if (target.Contains(item))
			{
				index = target.IndexOf(item);
			}
			else
			{
				target.Add(item);
			}

			return index;
		}


		public static void SetSize<T>(this IList<T> target, int newSize)
		{
			target.SetSize(newSize, default(T));
		}


		public static void SetSize<T>(this IList<T> target, int newSize, T newValue)
		{
			if (newSize != target.Count)
			{
				// A negative size only logs, and the list is left unchanged.
				if (newSize < 0)
				{
					Debug.LogError(TAG + "Cannot set negative size of a list!");
				}
				else if (newSize == 0)
				{
					target.Clear();
				}
				else
				{
					// Trimming removes from the end, and padding appends newValue. For reference
					// types, every padded slot holds the same object.
					while (target.Count > newSize)
					{
						target.RemoveAt(target.Count - 1);
					}

					while (target.Count < newSize)
					{
						target.Add(newValue);
					}
				}
			}
		}


		public static T Last<T>(this IList<T> list)
		{
			T result;

			if (list.Count == 0)
			{
				result = default(T);
				// An empty list logs the error and gives default(T) instead of throwing.
				Debug.LogError(TAG + "List is empty!");
			}
			else result = list[list.Count - 1];

			return result;
		}


		public static T LastNoCheck<T>(this IList<T> list)
		{
			// There is no empty check: on an empty list the index is -1, and the list's indexer
			// decides what happens.
			return list[list.Count - 1];
		}


		public static void RemoveLast<T>(this IList<T> list)
		{
			if (list == null || list.Count == 0)
				return;

			list.RemoveAt(list.Count - 1);
		}


		public static bool IsValidIndex(this ICollection list, int checkedIndex)
		{
			return list != null && checkedIndex >= 0 && checkedIndex < list.Count;
		}


		public static void Shuffle(this IList list)
		{
			if (list != null && list.Count > 1)
			{
				int count = list.Count;
				// This is a Fisher–Yates pass: position i swaps with a random position from i to
				// the end, so positions already filled are never touched again.
				for (int i = 0; i < count; i++)
				{
					// Note that I is inclusive while max is exclusive.
					int indexRandomized = UnityEngine.Random.Range(i, count);

					object current = list[i];
					list[i] = list[indexRandomized];
					list[indexRandomized] = current;
				}
			}
		}


		public static int CalculateCount<T>(this IList<T> list, System.Predicate<T> match)
		{
			int result = 0;

			for (int i = 0; i < list.Count; i++)
			{
				if (match(list[i]))
					result++;
			}

			return result;
		}


		public static bool IsSorted<T>(this IList<T> list, System.Comparison<T> comparison)
		{
			bool result = true;

			// The increment step compares each adjacent pair (i - 1, i) and stops at the first
			// pair that compares greater. Lists with fewer than two items stay true. Example: [1,
			// 3, 2] fails at the pair (3, 2).
			for (int i = 1; result && i < list.Count; result = comparison(list[i - 1], list[i]) <= 0, i++) ;

			return result;
		}


		//! Allows null check.
		public static bool IsEmptyOrNull(this ICollection list)
		{
			return list == null || list.Count == 0;
		}
		#endregion
	}
}
