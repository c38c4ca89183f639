using System;
using UnityEngine;

namespace Our
{
	public static class TransformExtensions
	{
		#region Constants -> Private

		private const string TAG = "TransformExtensions: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		/// <summary>
		/// The transform as a RectTransform, or null for a plain transform.
		/// </summary>
		public static RectTransform GetRectTransform(this Transform transform)
		{
			return transform as RectTransform;
		}

		/// <summary>
		/// This transform's world position in the space of another transform (world space for
		/// none).
		/// </summary>
		public static Vector3 TransformWorldPosToParentRelativePos(this Transform transform, Transform parent)
		{
			return parent != null ? parent.InverseTransformPoint(transform.position) : transform.position;
		}

		/// <summary>
		/// Back to the parent's origin, unrotated, at scale one.
		/// </summary>
		public static void Reset(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Scale of this transform in the space of one of its ancestors: the product of the local
		/// scales up to (not including) the ancestor.
		/// </summary>
		public static Vector3 CalcScaleIn(this Transform transform, Transform ancestor)
		{
			Vector3 scale = Vector3.one;

			for (Transform current = transform; current != null && current != ancestor; current = current.parent) {
				scale = Vector3.Scale(scale, current.localScale);
			}

			return scale;
		}

		/// <summary>
		/// Takes the other transform's place, rotation and scale (and, both being RectTransforms, its
		/// anchors, pivot, position and size).
		/// </summary>
		public static void CopyTransformFrom(this Transform transform, Transform other)
		{
			RectTransform rect = transform as RectTransform;
			RectTransform otherRect = other as RectTransform;
			if (rect != null && otherRect != null) {
				rect.anchorMin = otherRect.anchorMin;
				rect.anchorMax = otherRect.anchorMax;
				rect.pivot = otherRect.pivot;
				rect.sizeDelta = otherRect.sizeDelta;
			}

			transform.position = other.position;
			transform.rotation = other.rotation;
			transform.localScale = other.localScale;
		}

		public static void SetHideFlagsRecursively(this Transform transform, HideFlags hideFlags, bool includeComponents, Func<Transform, bool> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => hideFlags, includeComponents, filter);
		}

		public static void AddHideFlagsRecursively(this Transform transform, HideFlags hideFlagsToAdd, bool includeComponents, Func<Transform, bool> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => flags | hideFlagsToAdd, includeComponents, filter);
		}

		public static void RemoveHideFlagsRecursively(this Transform transform, HideFlags hideFlagsToRemove, bool includeComponents, Func<Transform, bool> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => flags & ~hideFlagsToRemove, includeComponents, filter);
		}

		#endregion // Static Methods -> Public

		#region Static Methods -> Private

		/// <summary>
		/// Changes the flags of the object (and of its components when asked) and of every
		/// descendant the filter accepts (a null filter accepts all); a refused transform's subtree
		/// is skipped.
		/// </summary>
		private static void ChangeHideFlagsRecursively(Transform transform, Func<HideFlags, HideFlags> change, bool includeComponents, Func<Transform, bool> filter)
		{
			if (filter != null && !filter(transform)) {
				return;
			}

			transform.gameObject.hideFlags = change(transform.gameObject.hideFlags);

			if (includeComponents) {
				foreach (Component component in transform.GetComponents<Component>()) {
					component.hideFlags = change(component.hideFlags);
				}
			}

			for (int iChild = 0; iChild < transform.childCount; iChild++) {
				ChangeHideFlagsRecursively(transform.GetChild(iChild), change, includeComponents, filter);
			}
		}

		#endregion // Static Methods -> Private
	}
}
