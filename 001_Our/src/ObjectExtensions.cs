/*
 * Hide-flag helpers that treat HideFlags as a bit set: replace the flags, OR in new ones, mask
 * some out, or test that every bit of a mask is present.
 */
using UnityEngine;


namespace Our
{
	public static class ObjectExtensions
	{
		private const string TAG = "ObjectExtensions: ";


		public static void SetHideFlags(this Object obj, HideFlags hideFlags)
		{
			obj.hideFlags = hideFlags;
		}


		public static void AddHideFlags(this Object obj, HideFlags hideFlagsToAdd)
		{
			obj.hideFlags |= hideFlagsToAdd;
		}


		public static void RemoveHideFlags(this Object obj, HideFlags hideFlagsToRemove)
		{
			// AND with the complement clears only the listed flags, keeps the others, and leaves
			// absent flags absent.
			obj.hideFlags &= ~hideFlagsToRemove;
		}


		public static bool HasHideFlags(this Component component, HideFlags hideFlagsMask)
		{
			return component != null && (component.hideFlags & hideFlagsMask) == hideFlagsMask;
		}
	}
}
