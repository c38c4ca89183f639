/*
 * Wraps a serialized resource path and forwards every load request, synchronous or asynchronous,
 * to the shared loader returned by ResourceLoader.Get(). The struct holds no loaded object, so
 * each Load or LoadAsync call goes back to the loader with the same path. Equality, hashing and
 * the == and != operators treat any two references with an empty path as equal, and otherwise
 * compare the path strings exactly.
 */
using System;
using UnityEngine;

namespace Our
{
	/*
	 * Структура-указатель на ресурс
	 */
	[Serializable]
	public struct ResourceReference
	{
		private const string TAG = "ResourceReference: ";
		
		/// <summary>
		/// Serialized so the path can be set in the inspector; a default-constructed struct leaves
		/// it null.
		/// </summary>
		[SerializeField]
		private string _ResourcePath;
		
		public ResourceReference(string resourcePath)
		{
			this._ResourcePath = resourcePath;
		}
		
		/*
		 * Путь до ресурса
		 */
		
		public bool PathIsEmpty { get { return _ResourcePath.IsEmptyOrNull(); } }
		
		/*
		 * Загрузка ресурса
		 */
		
		public ObjectType Load<ObjectType>() where ObjectType : UnityEngine.Object
		{
			// Loads synchronously and returns whatever the loader gives back for this path, typed
			// as ObjectType.
			return ResourceLoader.Get().LoadResource<ObjectType>(_ResourcePath);
		}

        public void LoadAsync<ObjectType>(ResourceLoader.OnLoadingFinished<ObjectType> onLoadingFinished, bool isBlocking) where ObjectType : UnityEngine.Object
		{
			// The result reaches onLoadingFinished instead of being returned, and isBlocking is
			// passed through to the loader unchanged.
			ResourceLoader.Get().LoadResourceAsync(_ResourcePath, onLoadingFinished, isBlocking);
		}

        public void LoadAsync<ObjectType>(ResourceLoader.OnLoadingFinished<ObjectType> onLoadingFinished) where ObjectType : UnityEngine.Object
        {
            ResourceLoader.Get().LoadResourceAsync(_ResourcePath, onLoadingFinished);
        }

        /// <summary>
        /// Takes the type at runtime instead of as a generic argument, so the callback receives a
        /// plain UnityEngine.Object.
        /// </summary>
        public void LoadAsync(Type type, ResourceLoader.OnLoadingFinished<UnityEngine.Object> onLoadingFinished, bool isBlocking)
		{
			ResourceLoader.Get().LoadResourceAsync(_ResourcePath, type, onLoadingFinished, isBlocking);
		}

        public void LoadAsync(Type type, ResourceLoader.OnLoadingFinished<UnityEngine.Object> onLoadingFinished)
        {
            ResourceLoader.Get().LoadResourceAsync(_ResourcePath, type, onLoadingFinished);
        }

        public void LoadAsync(ResourceLoader.OnLoadingFinished<UnityEngine.Object> onLoadingFinished, bool isBlocking)
        {
            ResourceLoader.Get().LoadResourceAsync(_ResourcePath, onLoadingFinished, isBlocking);
        }

        public void LoadAsync(ResourceLoader.OnLoadingFinished<UnityEngine.Object> onLoadingFinished)
        {
            ResourceLoader.Get().LoadResourceAsync(_ResourcePath, onLoadingFinished);
        }
		
		/*
		 * Сравнение
		 */
		
		public bool Equals(ResourceReference other)
		{
            // Example: a null path and "" are both empty, so they compare equal; "A" and "a"
            // differ because string.Equals is ordinal and case-sensitive.
            return PathIsEmpty == other.PathIsEmpty && (PathIsEmpty || _ResourcePath.Equals(other._ResourcePath));
		}
		
		public override bool Equals(object obj)
		{
            // The as-cast to a nullable yields null for null or any other type, so the is-check
            // fails before the unboxing cast runs.
            return obj as ResourceReference? is ResourceReference && Equals((ResourceReference)obj);
		}
		
		public override int GetHashCode()
		{
			unchecked
			{
                // Every empty reference hashes like string.Empty, matching Equals, which treats
                // them all as equal.
                return !PathIsEmpty ? _ResourcePath.GetHashCode() : string.Empty.GetHashCode();
			}
		}
		
		/*
		 * Отладочный вывод
		 */
		
		public override string ToString()
		{
			return string.Format("[ResourceReference: {0}]".Format_(_ResourcePath));
		}
		
		/*
		 * Операторы
		 */
		
		public static bool operator == (ResourceReference lhs, ResourceReference rhs)
		{
			return lhs.Equals(rhs);
		}
		
		public static bool operator != (ResourceReference lhs, ResourceReference rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
