using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Limits the ends of a range field (such as a FloatRange) to [Min, Max] in the inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeLimitsAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "RangeLimitsAttribute: ";
		#endregion // Constants -> Private

		#region Constructors
		public RangeLimitsAttribute(int min, int max)
		{
			Min = min;
			Max = max;
		}
		#endregion // Constructors

		#region Properties
		public int Min { get; private set; }
		public int Max { get; private set; }
		#endregion // Properties
	}
}
