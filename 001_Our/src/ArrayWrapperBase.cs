using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A serialized array wrapped in a class, so that a property drawer (e.g. EnumBasedArray) can be
	/// set on the whole array and so that arrays of it can be serialized.
	/// </summary>
	[Serializable]
	public class ArrayWrapperBase<T>
	{
		#region Constant and Static Fields
		private const string TAG = "ArrayWrapperBase: ";
		#endregion


		#region Inspector
		[SerializeField] private T[] _Array = new T[0];
		#endregion


		#region Properties
		public T this[int index]
		{
			get { return _Array[index]; }
		}


		public int Count
		{
			get { return _Array != null ? _Array.Length : 0; }
		}
		#endregion


		#region Public / Instance Methods
		//! the first element that matches, or default(T).
		public T Find(Predicate<T> match)
		{
			return _Array.Find(match);
		}


		public void ForEach(Action<T> action)
		{
			for (int i = 0; i < Count; i++)
			{
				action(_Array[i]);
			}
		}
		#endregion
	}
}
