using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The asset reference field gets a button in the inspector that creates the asset when none is set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class AssetReferenceWithCreateButtonAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "AssetReferenceWithCreateButtonAttribute: ";
		#endregion // Constants -> Private
	}
}
