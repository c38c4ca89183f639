using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A sprite with the point on it where an indicator is placed, relative to the sprite's size
	/// (0,0 the bottom left corner, 1,1 the top right one).
	/// </summary>
	[Serializable]
	public class SpriteReferenceWithIndicator
	{
		#region Inspector
		public Sprite _Sprite;
		public Vector2 _IndicatorRelativePosition = new Vector2(0.5f, 0.5f);
		#endregion
	}
}
