// Stand-in for Unity's engine: which fields Unity serializes (public ones and [SerializeField] ones of serializable types),
// used by Resources (filling an object from <path>.json) and Instantiate (copying an object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class Serialized
	{
		static readonly Dictionary<Type, FieldInfo[]> _Fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsSerializable || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
		}

		internal static FieldInfo[] Fields(Type type)
		{
			if (_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized
						&& IsSerializableType(f.FieldType) && !list.Any(x => x.Name == f.Name))
						list.Add(f);
			return _Fields[type] = list.ToArray();
		}

		//! As Unity's serializer does, a serialized string, array, list or plain serializable object is never null.
		internal static void InitDefaults(object target, int depth = 0)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				object present = f.GetValue(target);
				if (present != null)
				{
					// The fields of a serialized struct or plain object that a file left out are filled in too.
					if (depth < 7 && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !(present is Object) && !(present is IEnumerable) && t.Namespace != "System")
					{
						InitDefaults(present, depth + 1);
						if (t.IsValueType) f.SetValue(target, present);
					}
					continue;
				}
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					object value = Activator.CreateInstance(t, true);
					InitDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		//! Deep copy of a serialized value; references to objects of the copied hierarchy go to their copies.
		internal static object Copy(object value, Dictionary<Object, Object> map, int depth = 0)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
			if (value is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (value is IList l && t.IsGenericType)
			{
				var c = (IList)Activator.CreateInstance(t);
				foreach (object x in l) c.Add(Copy(x, map, depth + 1));
				return c;
			}
			if (t.IsValueType) { CopyFields(value, value, map, depth + 1); return value; }	// the boxed copy, its references remapped
			object copy = Activator.CreateInstance(t, true);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			Converters = { new ObjectRefConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
		};

		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) { return Fields(objectType).Cast<MemberInfo>().ToList(); }
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.PropertyName = member.Name;
				p.Ignored = false;
				p.Readable = p.Writable = true;
				return p;
			}
		}

		//! An engine object field given as a string is the Resources path of that object.
		class ObjectRefConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				// A string names the referenced object by its Resources path, or by its place in
				// the prefab being filled, whereas Unity's own files refer to objects by file and
				// asset ids.
				if (reader.TokenType == JsonToken.String && ((string)reader.Value == "." || ((string)reader.Value).StartsWith("./"))) return Resources.FindInPrefab((string)reader.Value, objectType);
				if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
				// An inline JSON object for a ScriptableObject field makes a fresh instance just
				// for this field, not a shared asset as in Unity.
				if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType))
				{
					var so = (ScriptableObject)Activator.CreateInstance(objectType, true);
					serializer.Populate(reader, so);
					InitDefaults(so);
					Engine.InitScriptableObject(so);
					return so;
				}
				// Any other token is read past, and the field is left null.
				serializer.Deserialize(reader);
				return null;
			}
		}
	}
}
