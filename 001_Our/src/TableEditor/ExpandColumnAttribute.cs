using System;
using UnityEngine;

namespace Our.TableEditor
{
	/// <summary>
	/// Table editor: the field's column is shown expanded (its nested fields as columns of their own).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ExpandColumnAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "ExpandColumnAttribute: ";
		#endregion // Constants -> Private
	}
}
