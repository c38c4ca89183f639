using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The int field is a bit mask of the enum's values (bit n set for the value n), edited as a multi-choice.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class EnumMaskAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "EnumMaskAttribute: ";
		#endregion // Constants -> Private

		#region Constructors
		public EnumMaskAttribute(Type enumType)
		{
			EnumType = enumType;
		}
		#endregion // Constructors

		#region Properties
		public Type EnumType { get; private set; }
		#endregion // Properties
	}
}
