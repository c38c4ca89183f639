/*
 * Helpers for dictionaries and the non-generic SortedList: an add-or-overwrite that reports
 * whether the key was new, copying every pair into another dictionary, and a lookup that returns
 * values as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	public static class SortedListExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "SortedListExtensions: ";
		#endregion


		#region Instance / Public Methods
		public static bool AddUnique<T, K>(this IDictionary<T, K> target, T key, K value)
		{
			// Returns true when the key was new; an existing key has its value replaced and gets
			// false.
			if (!target.ContainsKey(key))
			{
				target.Add(key, value);
				return true;
			}
			else
			{
				target[key] = value;
				return false;
			}
		}


		public static void CopyTo<T, K>(this IDictionary<T, K> source, IDictionary<T, K> target)
		{
			foreach (var pair in source)
			{
				target.Add(pair);
			}
		}


		public static void CleanCopyTo<T, K>(this IDictionary<T, K> source, IDictionary<T, K> target)
		{
			// Clearing first means the target ends up holding exactly the source's pairs.
			target.Clear();
			source.CopyTo(target);
		}


		public static bool TryGetValue(this SortedList target, string key, out string val)
		{
			int hintIndex = -1;
			// IndexOfKey returns -1 when the key is absent; a found position indexes the matching
			// Values entry.
			if ((hintIndex = target.IndexOfKey(key)) != -1)
			{
				// The value is converted with ToString, so non-string values come back as their
				// text form.
				val = (target.Values as IList)[hintIndex].ToString();
				return true;
			}
			else
			{
				// A miss sets val to an empty string.
				val = string.Empty;
				return false;
			}
		}
		#endregion
	}
}
