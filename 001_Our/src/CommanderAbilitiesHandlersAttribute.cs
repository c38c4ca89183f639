using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The field lists the commander ability handlers; the inspector offers the handlers of the game data.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class CommanderAbilitiesHandlersAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "CommanderAbilitiesHandlersAttribute: ";
		#endregion // Constants -> Private
	}
}
