using System;
using UnityEngine;

namespace Our.TableEditor
{
	/// <summary>
	/// Table editor: the field is drawn by its type's own property drawer instead of as a plain cell.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class UseCustomDrawerAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "UseCustomDrawerAttribute: ";
		#endregion // Constants -> Private
	}
}
