using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The number field is a time stored in the unit Value, edited in the units from MinUnit up to MaxUnit.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TimeAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "TimeAttribute: ";
		#endregion // Constants -> Private

		#region Types
		public enum ValueType
		{
			Seconds,
			Minutes,
			Hours,
		}
		#endregion // Types

		#region Constructors
		public TimeAttribute() : this(ValueType.Seconds)
		{
		}

		public TimeAttribute(ValueType value) : this(value, ValueType.Seconds, ValueType.Hours)
		{
		}

		public TimeAttribute(ValueType value, ValueType minUnit, ValueType maxUnit)
		{
			Value = value;
			MinUnit = minUnit;
			MaxUnit = maxUnit;
		}
		#endregion // Constructors

		#region Properties
		public ValueType Value { get; private set; }
		public ValueType MinUnit { get; private set; }
		public ValueType MaxUnit { get; private set; }
		#endregion // Properties
	}
}
