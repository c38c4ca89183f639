/*
 * Extension helpers for plain arrays that treat a null array as empty, so lookups report -1 or
 * default(T) instead of failing. Resizing and prepending build new arrays instead of changing the
 * input, which is why callers must assign the result back. FlipX, FlipY and Rotate treat a
 * one-dimensional array as a grid stored row by row, with element (x, y) at x + y * width. Misses
 * are reported with IntExtensions._InvalidIndex, and Contains reuses FindIndex together with
 * IntExtensions.IsValidIndex.
 */
using System;
using System.IO;

using UnityEngine;


namespace Our
{
	public static class ArrayExtensions
	{
		#region Constant and Static Fields
		/// <summary>
		/// Prefix for the error that SetSize logs.
		/// </summary>
		static private readonly string TAG = "ArrayExtensions: ";
		#endregion


		#region Public / Instance Methods
		//! may return new instance, so newSize = array.SetSize(newSize) must be used.
		public static T[] SetSize<T>(this T[] array, int newSize)
		{
			return array.SetSize(newSize, default(T));
		}


		//! may return new instance, so newSize = array.SetSize(newSize, default) must be used.
		public static T[] SetSize<T>(this T[] array, int newSize, T newValue)
		{
			// Null counts as size 0, so resizing null to 3 gives a fresh array of three newValue
			// entries.
			int oldSize = array != null ? array.Length : 0;
			// When the size already matches, the same instance is returned.
			if (oldSize != newSize)
			{
				// A negative size only logs the error, and the input array is returned unchanged.
				if (newSize < 0)
				{
					Debug.LogError(TAG + "Cannot set negative size of an array!");
				}
				else if (newSize == 0)
				{
					// Size zero gives null, not an empty array, which matches how null is read as
					// empty elsewhere in this class.
					array = null;
				}
				else
				{
					T[] newArray = new T[newSize];
					// Only the slots past the old length get newValue. Example: [a, b, c] resized
					// to 5 with v becomes [a, b, c, v, v], and resized to 2 it becomes [a, b].
					for (int i = oldSize; i < newSize; i++)
					{
						newArray[i] = newValue;
					}

					for (int i = 0; i < Mathf.Min(oldSize, newSize); i++)
					{
						newArray[i] = array[i];
					}

					array = newArray;
				}
			}


			return array;
		}


		public static T[] Prepend<T>(this T[] array, T value)
		{
			// A null array gives a one-element result that holds only value.
			T[] result = new T[1 + (array != null ? array.Length : 0)];
			result[0] = value;

			for (int i = 1; i < result.Length; i++)
			{
				result[i] = array[i - 1];
			}

			return result;
		}


		public static int IndexOf(this Array array, object item)
		{
			int index = IntExtensions._InvalidIndex;

			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					object current = array.GetValue(i);

					// Null matches only null; otherwise item.Equals decides, so boxed value types
					// compare by value.
					bool areEqual = (item == null && current == null) || (item != null && item.Equals(current));
					if (areEqual)
					{
						index = i;
						break;
					}
				}
			}

			return index;
		}


		public static int FindIndex<T>(this T[] array, System.Predicate<T> match)
		{
			int matchedIndex = IntExtensions._InvalidIndex;

			if (array != null)
			{
				// The matchedIndex < 0 test ends the loop at the first hit, so the lowest matching
				// index wins.
				for (int i = 0; matchedIndex < 0 && i < array.Length; ++i)
				{
					if (match(array[i]))
						matchedIndex = i;
				}
			}

			return matchedIndex;
		}


		public static T Find<T>(this T[] array, System.Predicate<T> match)
		{
			// With no match or a null array, default(T) is returned, which cannot be told apart
			// from a stored default element.
			T result = default(T);

			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (match(array[i]))
					{
						result = array[i];
						break;
					}
				}
			}

			return result;
		}


		public static bool Contains<T>(this T[] array, System.Predicate<T> match)
		{
			return array.FindIndex(match).IsValidIndex();
		}


		//! allows null check.
		public static bool IsEmptyOrNull(this Array array)
		{
			return array == null || array.Length == 0;
		}


		//! allows null check.
		public static bool IsValidIndex(this Array array, int checkedIndex)
		{
			return array != null && checkedIndex >= 0 && checkedIndex < array.Length;
		}


		public static void FlipX<T>(this T[] array2D, int width, int height)
		{
			// Integer division leaves the middle column of an odd width untouched: width 5 gives
			// 2, which swaps column 0 with 4 and column 1 with 3.
			int halfWidth = Mathf.Min(width, width / 2);

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < halfWidth; x++)
				{
					int indexA = x + y * width;
					int indexB = (width - x - 1) + y * width;

					CUtils.Swap(ref array2D[indexA], ref array2D[indexB]);
				}
			}
		}


		public static void FlipY<T>(this T[] array2D, int width, int height)
		{
			// Rows are halved the same way: height 4 swaps row 0 with 3 and row 1 with 2.
			int halfHeight = Mathf.Min(height, height / 2);

			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < halfHeight; y++)
				{
					int indexA = x + y * width;
					int indexB = x + (height - y - 1) * width;

					CUtils.Swap(ref array2D[indexA], ref array2D[indexB]);
				}
			}
		}


		public static T[] Rotate<T>(this T[] array2D, bool clockWise, int width, int height)
		{
			int newWidth = height;
			int newHeight = width;
			T[] result = new T[newWidth * newHeight];

			// Here y walks the source columns and x walks the source rows, so indexA reads column
			// y of row x. Example with width 3, height 2 and clockWise: source column 0, row 0
			// goes to newX 0, newY 2, which is index 4 in the 2-wide result.
			for (int y = 0; y < width; y++)
			{
				for (int x = 0; x < height; x++)
				{
					int newX, newY;

					if (clockWise)
					{
						newX = x;
						newY = newHeight - y - 1;
					}
					else
					{
						newX = newWidth - x - 1;
						newY = y;
					}

					int indexA = y + x * width;
					int indexB = newX + newY * newWidth;

					result[indexB] = array2D[indexA];
				}
			}

			return result;
		}


		public static byte[] ReadAllBytes(this BinaryReader reader)
		{
			byte[] buffer;
			int readCount;

			using (var ms = new MemoryStream())
			{
				buffer = new byte[4096];
				// Read returns 0 only at the end of the stream. Each chunk of up to 4096 bytes is
				// appended, so the result holds everything from the reader's current position
				// onward.
				while ((readCount = reader.Read(buffer, 0, buffer.Length)) != 0)
				{
					ms.Write(buffer, 0, readCount);
				}

				return ms.ToArray();
			}
		}
		#endregion
	}
}
