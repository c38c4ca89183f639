// Stand-in for Unity's engine (UnityEngine.RectTransform): a Transform with anchors, pivot and size (no layout pass).
namespace UnityEngine
{
	/// <summary>
	/// Unlike in Unity, nothing resizes this: no layout pass or layout group runs, and rect,
	/// anchoredPosition and the offsets are worked out afresh on each read.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		Rect ParentRect
		{
			get
			{
				if (parent is RectTransform p) return p.rect;
				return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
			}
		}
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 a = new Vector2(anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y);
				return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 r = AnchorReference; return new Vector2(localPosition.x - r.x, localPosition.y - r.y); }
			set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 size = new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			Vector2 s = sizeDelta;
			if (axis == Axis.Horizontal) s.x = size - pr.width * (anchorMax.x - anchorMin.x);
			else s.y = size - pr.height * (anchorMax.y - anchorMin.y);
			sizeDelta = s;
		}

	}
}
