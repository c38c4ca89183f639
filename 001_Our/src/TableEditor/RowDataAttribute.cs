using System;
using UnityEngine;

namespace Our.TableEditor
{
	/// <summary>
	/// Table editor: the class is shown as rows; RowName labels each row and CountName heads the rows' count.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class RowDataAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "RowDataAttribute: ";
		#endregion // Constants -> Private

		#region Constructors
		public RowDataAttribute()
		{
			RowName = string.Empty;
			CountName = string.Empty;
		}

		public RowDataAttribute(string rowName, string countName)
		{
			RowName = rowName;
			CountName = countName;
		}
		#endregion // Constructors

		#region Properties
		public string RowName { get; private set; }
		public string CountName { get; private set; }
		#endregion // Properties
	}
}
