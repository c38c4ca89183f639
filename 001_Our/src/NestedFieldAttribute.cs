using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The type or field is drawn nested inside its owner's inspector instead of as a foldout.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field)]
	public class NestedFieldAttribute : Attribute
	{
		#region Constants -> Private
		private const string TAG = "NestedFieldAttribute: ";
		#endregion // Constants -> Private
	}
}
