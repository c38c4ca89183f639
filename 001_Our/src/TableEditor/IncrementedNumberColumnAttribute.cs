using System;
using UnityEngine;

namespace Our.TableEditor
{
	/// <summary>
	/// Table editor: a number column filled by increments from row to row; Absolute shows each row's value, Relative its change from the row before.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class IncrementedNumberColumnAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "IncrementedNumberColumnAttribute: ";
		#endregion // Constants -> Private

		#region Types
		public enum ValueType
		{
			Absolute,
			Relative,
		}
		#endregion // Types

		#region Constructors
		public IncrementedNumberColumnAttribute()
		{
			Type = ValueType.Absolute;
		}

		public IncrementedNumberColumnAttribute(ValueType type)
		{
			Type = type;
		}
		#endregion // Constructors

		#region Properties
		public ValueType Type { get; private set; }
		#endregion // Properties
	}
}
