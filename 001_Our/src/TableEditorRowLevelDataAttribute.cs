using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Table editor: the class is the data of one level, shown as one row of its handler's level table.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class TableEditorRowLevelDataAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "TableEditorRowLevelDataAttribute: ";
		#endregion // Constants -> Private
	}
}
