/*
 * Points at a screen either by resource path or directly by ScreenId, and both fields are
 * serialized. UpdateScreenId loads the screen at the path and copies its id, so for a path-based
 * reference ScreenId keeps its stored value until that call refreshes it. Equality and hashing use
 * the path when one is set and the id only when it is empty.
 */
using System;
using UnityEngine;

using Our;

namespace Our.UI
{
	/*
	 * Структура-указатель на экран
	 * (идентификатор либо ссылка на ресурс)
	 */
	[Serializable]
	public struct ScreenReference
	{
		private const string TAG = "ScreenReference: ";
		
		[SerializeField]
        private string _ResourcePath;
        
        [SerializeField]
        private ScreenId _ScreenId;
		
		public ScreenReference(ScreenId screenId)
		{
			// An id-built reference has an empty path, which makes Equals fall back to comparing
			// ids.
			this._ResourcePath = string.Empty;
			this._ScreenId = screenId;
		}
		
		public string ResourcePath { get { return _ResourcePath; } }
		
		/*
		 * Идентификатор
		 */
		
		public ScreenId ScreenId { get { return _ScreenId; } }
		
		private bool PathIsEmpty { get { return ResourcePath.IsEmptyOrNull(); } }
		
		/*
		 * Обновление идентификатора из ресурса
		 */
		
		public bool UpdateScreenId()
		{
			ScreenId		oldId	= _ScreenId;
			// Loads synchronously through the shared loader; the loaded ScreenBase is used only to
			// read its id.
			ScreenBase	screen	= Our.ResourceLoader.Get().LoadResource<ScreenBase>(_ResourcePath);
			
			// A failed load resets the id to _None rather than keeping the old one.
			_ScreenId = (screen != null) ? screen.GetScreenId() : ScreenId._None;
			
			// True when the stored id changed, for example from _None to the asset's id.
			return oldId != _ScreenId;
		}
		
		/*
		 * Сравнение
		 */
		
		public bool Equals(ScreenReference other)
		{
            // The path is compared when set; references built from an id (empty path) compare
            // by screen id.
            return PathIsEmpty == other.PathIsEmpty && (PathIsEmpty ? _ScreenId == other._ScreenId : _ResourcePath.Equals(other._ResourcePath));
		}
		
		public override bool Equals(object obj)
		{
            return obj as ScreenReference? is ScreenReference && Equals((ScreenReference)obj);
		}
		
		public override int GetHashCode()
		{
			unchecked
			{
                // Path-less references share one hash even when their ids differ; this stays
                // consistent with Equals but puts them all in the same hash bucket.
                return !PathIsEmpty ? _ResourcePath.GetHashCode() : string.Empty.GetHashCode();
			}
		}
		
		/*
		 * Операторы
		 */
		
		public static bool operator == (ScreenReference lhs, ScreenReference rhs)
		{
			return lhs.Equals(rhs);
		}
		
		public static bool operator != (ScreenReference lhs, ScreenReference rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
