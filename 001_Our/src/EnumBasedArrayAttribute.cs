using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The array has one element for each value of the enum, shown under the value's name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumBasedArrayAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "EnumBasedArrayAttribute: ";
		#endregion // Constants -> Private

		#region Constructors
		public EnumBasedArrayAttribute(Type enumType)
		{
			EnumType = enumType;
		}
		#endregion // Constructors

		#region Properties
		public Type EnumType { get; private set; }
		#endregion // Properties
	}
}
