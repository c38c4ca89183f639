using System;

namespace Our
{
	/// <summary>
	/// Marks a string field as the ID of a child part that the component looks up through
	/// NewRequiredComponentsWithID, with the part's component type. The flags tell an editor check
	/// how to treat a part that is not there; at run time a missing part is created blank.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredComponentIDAttribute : Attribute
	{
		#region Constants -> Private

		private const string TAG = "RequiredComponentIDAttribute: ";

		#endregion // Constants -> Private

		#region Fields -> Public

		public Type _ComponentType;
		public bool isRequired;
		public bool _IsOptional;
		public bool _IncludeInactive;
		public bool _UseChildIfNotFound;
		public bool _Log;

		#endregion // Fields -> Public

		#region Constructors -> Public

		public RequiredComponentIDAttribute(Type componentType, bool isRequired = false, bool optional = false, bool isOptional = false,
			bool includeInactive = false, bool useChildIfNotFound = false, bool log = false)
		{
			_ComponentType = componentType;
			this.isRequired = isRequired;
			_IsOptional = optional || isOptional;
			_IncludeInactive = includeInactive;
			_UseChildIfNotFound = useChildIfNotFound;
			_Log = log;
		}

		#endregion // Constructors -> Public
	}
}
