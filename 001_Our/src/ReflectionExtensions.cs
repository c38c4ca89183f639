/*
 * Reflection helpers for type relationships, name lists, and attribute lookup on fields and types.
 * Subclass tests rely on Type.IsSubclassOf, so only class inheritance counts, not interface
 * implementation. Field queries gather instance fields of any visibility and filter them through
 * ContainsAttribute, which matches only an attribute's exact type. IsSerializedByUnity combines
 * two of these lookups with the field's visibility. Name lists come back null for null or empty
 * input, not as empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;


namespace Our
{
	public static class ReflectionExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "ReflectionExtensions: ";
		#endregion


		#region Public / Instance Methods
		#region Type
		[System.Obsolete("Use IsChildOf() instead!")]
		public static bool IsChild(this Type parentType, Type childType)
		{
			// This is the same test with the arguments swapped: parentType.IsChild(childType)
			// equals childType.IsChildOf(parentType).
			return childType.IsChildOf(parentType);
		}


		public static bool IsChildOf(this Type childType, Type parentType)
		{
			// The test is strict: a type is not its own child.
			return childType != parentType && childType.IsSubclassOf(parentType);
		}


		public static bool IsChildOfOrEqual(this Type childType, Type parentType)
		{
			// Example: typeof(T).IsChildOfOrEqual(typeof(T)) is true, while IsChildOf gives false.
			return childType == parentType || childType.IsSubclassOf(parentType);
		}


		public static Type[] GetChildTypes(this Type parentType)
		{
			var result = new List<Type>();

			// Every assembly loaded in the current domain is scanned, so the result depends on
			// what is loaded at call time and the cost grows with all loaded types.
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var assembly in assemblies)
			{
				var types = assembly.GetTypes();
				foreach (var type in types)
				{
					// Null means all types are allowed.
					if (parentType == null || type.IsChildOf(parentType))
						result.Add(type);
				}
			}

			return result.ToArray();
		}


		public static string[] GetNameList(this Type[] types)
		{
			string[] result = null;

			// Null or empty input gives null, not an empty array.
			if (types != null && types.Length > 0)
			{
				result = new string[types.Length];
				for (int iType = 0; iType < result.Length; iType++)
				{
					result[iType] = types[iType].Name;
				}
			}

			return result;
		}


		public static string[] GetNameList(this FieldInfo[] fields)
		{
			string[] result = null;

			if (fields != null && fields.Length > 0)
			{
				result = new string[fields.Length];
				for (int iField = 0; iField < result.Length; iField++)
				{
					result[iField] = fields[iField].Name;
				}
			}

			return result;
		}


		public static FieldInfo[] GetFieldsWithAttribute(this Type type, Type attributeType)
		{
			// FlattenHierarchy affects only static members, and GetFields does not return private
			// fields declared in base classes.
			var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			FieldInfo[] allFields = type.GetFields(flags);

			var filteredFields = new List<FieldInfo>();
			foreach (var field in allFields)
			{
				if (field.ContainsAttribute(attributeType))
					filteredFields.Add(field);
			}

			return filteredFields.ToArray();
		}


		public static FieldInfo[] GetFieldsWithAttributes(this Type type, Type[] attributeTypes, bool mustContainAll)
		{
			var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			FieldInfo[] allFields = type.GetFields(flags);

			var filteredFields = new List<FieldInfo>();
			foreach (var field in allFields)
			{
				if (field.ContainsAttribute(attributeTypes, mustContainAll))
					filteredFields.Add(field);
			}

			return filteredFields.ToArray();
		}
		#endregion


		#region Attribute
		public static bool ContainsAttribute(this FieldInfo field, Type attributeType)
		{
			return field.FindAttribute(attributeType) != null;
		}


		public static Attribute FindAttribute(this FieldInfo field, Type attributeType, bool allowChildren)
		{
			Attribute cachedAttribute = null;

			var fieldAttributes = field.GetCustomAttributes(true);

			foreach (var fieldAttribute in fieldAttributes)
			{
				// The exact type always matches; with allowChildren, a subclass of attributeType
				// matches too. The first match in the returned order wins.
				bool typesAreEqual = fieldAttribute.GetType() == attributeType;
				bool typesAreRelated = allowChildren && fieldAttribute.GetType().IsChildOf(attributeType);
				if (typesAreEqual || typesAreRelated)
				{
					cachedAttribute = fieldAttribute as Attribute;
					if (cachedAttribute != null)
						break;
				}
			}

			return cachedAttribute;
		}


		public static Attribute FindAttribute(this FieldInfo field, Type attributeType)
		{
			// With the exact-type default, a derived attribute class is not found through this
			// overload or through ContainsAttribute.
			return field.FindAttribute(attributeType, false);
		}


		public static object FindAttribute(this Type type, Type attributeType, bool allowChildren)
		{
			object cachedAttribute = null;

			// Passing true also asks for attributes inherited from base types.
			var fieldAttributes = type.GetCustomAttributes(true);

			foreach (var fieldAttribute in fieldAttributes)
			{
				if (fieldAttribute.GetType() == attributeType || allowChildren && fieldAttribute.GetType().IsChildOf(attributeType))
				{
					cachedAttribute = fieldAttribute;
					break;
				}
			}

			return cachedAttribute;
		}


		public static object FindAttribute(this Type type, Type attributeType)
		{
			return type.FindAttribute(attributeType, false);
		}


		public static bool ContainsAttribute(this Type type, Type attributeType)
		{
			return type.FindAttribute(attributeType) != null;
		}


		//! This method is used for finding inexact match, for example there are 4 members with multiple attributes and the task is to find one with certain attribute and all member types that are matching that filter.
		public static bool ContainsAttribute(this FieldInfo field, Type[] attributeTypes, bool mustContainAll)
		{
			bool result = false;

			if (attributeTypes != null)
			{
				// Example for a field that carries only A, with attributeTypes {A, B}: any-mode
				// stops at A and returns true, while all-mode finds B missing and returns false.
				// Null or empty attributeTypes returns false in both modes.
				foreach (var attributeType in attributeTypes)
				{
					if (field.ContainsAttribute(attributeType))
					{
						result = true;

						if (!mustContainAll)
							break;
					}
					else if (mustContainAll)
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}
		#endregion


		#region Field
		public static bool IsSerializedByUnity(this FieldInfo fieldInfo)
		{
			bool hasSerializeFieldAttribute = fieldInfo.ContainsAttribute(typeof(SerializeField));
			bool hasNonSerializedAttribute = fieldInfo.ContainsAttribute(typeof(NonSerializedAttribute));
			bool isPublic = fieldInfo.IsPublic;

			// A field with [SerializeField] counts at any visibility, and a public field counts
			// unless it is marked [NonSerialized].
			return hasSerializeFieldAttribute || (isPublic && !hasNonSerializedAttribute);
		}
		#endregion


		public static string[] GetTypeNameList<T>(this T[] objectList) where T : class
		{
			string[] result = null;

			if (objectList != null && objectList.Length > 0)
			{
				result = new string[objectList.Length];

				for (int i = 0; i < objectList.Length; ++i)
				{
					// Each entry is the runtime type name, so derived instances in a base-typed
					// array report their own class name.
					result[i] = objectList[i].GetType().Name;
				}
			}

			return result;
		}
		#endregion
	}
}
