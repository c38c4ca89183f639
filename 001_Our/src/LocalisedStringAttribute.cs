using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Marks a string field that holds a localisation key, for the inspector to show its text.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class LocalisedStringAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "LocalisedStringAttribute: ";
		#endregion // Constants -> Private
	}
}
