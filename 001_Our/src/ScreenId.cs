/*
 * A serializable screen identifier wrapping one string, with value equality in which every empty
 * identifier equals every other, including _None. Default derives an identifier from a type's full
 * name, so a screen identified by its class gets an id that follows the type.
 */
using System;
using UnityEngine;

namespace Our
{
    [Serializable]
    public struct ScreenId
    {
        private const string TAG = "ScreenId: ";

        [SerializeField]
        private string _Value;

        public ScreenId(string screenId)
		{
            _Value = screenId;
		}

        /// <summary>
        /// The default struct value, so _Value is null here.
        /// </summary>
        public static readonly ScreenId _None = new ScreenId();

        public bool IsEmpty { get { return _Value.IsEmptyOrNull(); } }

        public static ScreenId Default<ScreenType>()
        {
            return Default(typeof(ScreenType));
        }

        public static ScreenId Default(Type screenType)
        {
            // Example: a type Our.UI.MainScreen gives the id "Our.UI.MainScreen"; a null type
            // gives _None.
            return (screenType != null) ? new ScreenId(screenType.FullName) : _None;
        }
        
        public bool Equals(ScreenId other)
        {
            return IsEmpty == other.IsEmpty && (IsEmpty || _Value.Equals(other._Value));
        }

        public override bool Equals(object obj)
        {
            return obj as ScreenId? is ScreenId && Equals((ScreenId)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Empty ids share one hash to match Equals, which treats them as equal.
                return !IsEmpty ? _Value.GetHashCode() : string.Empty.GetHashCode();
            }
        }

        /*
		 * Отладочный вывод
		 */
        
        public override string ToString()
		{
			return "[ScreenId: {0}]".Format_(!IsEmpty ? _Value : "<empty>");
		}

        /*
		 * Операторы
		 */

        public static bool operator == (ScreenId lhs, ScreenId rhs)
		{
			return lhs.Equals(rhs);
		}
		
        public static bool operator != (ScreenId lhs, ScreenId rhs)
		{
			return !lhs.Equals(rhs);
		}
    }
}
