using UnityEngine;

namespace Our
{
	public static class RectTransformExtensions
	{
		#region Constants -> Private

		private const string TAG = "RectTransformExtensions: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		/// <summary>
		/// Stretches the rect over its whole parent.
		/// </summary>
		public static void SetAnchorsToFillParent(this RectTransform rectTransform)
		{
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.sizeDelta = Vector2.zero;
			rectTransform.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Lays the rect over another one, whatever their parents: same world position, rotation,
		/// pivot and size.
		/// </summary>
		public static void MirrorTransform(this RectTransform rectTransform, RectTransform source)
		{
			rectTransform.pivot = source.pivot;
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.sizeDelta = source.rect.size;
			rectTransform.rotation = source.rotation;
			rectTransform.position = source.position;
		}

		/// <summary>
		/// Bounds of the rect in its own space; corners is a buffer of four.
		/// </summary>
		public static Bounds CalculateBounds(this RectTransform rectTransform, Vector3[] corners)
		{
			GetLocalCorners(rectTransform, corners);
			return BoundsOf(corners);
		}

		/// <summary>
		/// Bounds of the rect in the space of another transform; corners is a buffer of four.
		/// </summary>
		public static Bounds CalculateBoundsRelativeToParent(this RectTransform rectTransform, Transform parent, Vector3[] corners)
		{
			GetLocalCorners(rectTransform, corners);

			for (int i = 0; i < corners.Length; i++) {
				corners[i] = parent.InverseTransformPoint(rectTransform.TransformPoint(corners[i]));
			}

			return BoundsOf(corners);
		}

		#endregion // Static Methods -> Public

		#region Static Methods -> Private

		private static void GetLocalCorners(RectTransform rectTransform, Vector3[] corners)
		{
			Rect rect = rectTransform.rect;
			corners[0] = new Vector3(rect.xMin, rect.yMin, 0f);
			corners[1] = new Vector3(rect.xMin, rect.yMax, 0f);
			corners[2] = new Vector3(rect.xMax, rect.yMax, 0f);
			corners[3] = new Vector3(rect.xMax, rect.yMin, 0f);
		}

		private static Bounds BoundsOf(Vector3[] corners)
		{
			Bounds bounds = new Bounds(corners[0], Vector3.zero);

			for (int i = 1; i < corners.Length; i++) {
				bounds.Encapsulate(corners[i]);
			}

			return bounds;
		}

		#endregion // Static Methods -> Private
	}
}
