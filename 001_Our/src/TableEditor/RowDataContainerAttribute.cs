using System;
using UnityEngine;

namespace Our.TableEditor
{
	/// <summary>
	/// Table editor: the field holds row data (a class marked with RowData), edited as a table of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RowDataContainerAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "RowDataContainerAttribute: ";
		#endregion // Constants -> Private
	}
}
