using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The field is bound to a game data handler; the inspector offers the handlers of the given type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class GameDataBinderAttribute : PropertyAttribute
	{
		#region Constants -> Private
		private const string TAG = "GameDataBinderAttribute: ";
		#endregion // Constants -> Private

		#region Constructors
		public GameDataBinderAttribute(Type dataHandlerType)
		{
			DataHandlerType = dataHandlerType;
		}
		#endregion // Constructors

		#region Properties
		public Type DataHandlerType { get; private set; }
		#endregion // Properties
	}
}
