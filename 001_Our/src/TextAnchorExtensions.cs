using UnityEngine;

namespace Our
{
	public static class TextAnchorExtensions
	{
		//! The anchor's place in a rectangle as a fraction of its size, from the bottom left corner
		//! (left/lower 0, center/middle 0.5, right/upper 1); negated when going to the origin.
		public static Vector2 GetRelativeAnchor(this TextAnchor anchor, bool toOrigin)
		{
			int index = (int)anchor;
			Vector2 relativeAnchor = new Vector2((index % 3) * 0.5f, 1.0f - (index / 3) * 0.5f);
			return toOrigin ? -relativeAnchor : relativeAnchor;
		}
	}
}
