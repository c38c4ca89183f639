using UnityEngine;


namespace Our
{
	public static class RectExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "RectExtensions: ";
		#endregion


		#region Public / Instance Methods
		//! Fixes rectangle to match requiredAspectRatio.
		public static Rect FixAspectRatio(this Rect rectToBeFixed, float requiredAspectRatio, bool allowScaleUp)
		{
			float aspectWidth = rectToBeFixed.height * requiredAspectRatio;
			float aspectHeight = rectToBeFixed.width / requiredAspectRatio;

			float widthDifference = aspectWidth - rectToBeFixed.width;
			// A positive widthDifference means the rect is too narrow for the ratio.
			if (allowScaleUp)
			{
				if (widthDifference > 0f)
					aspectHeight = rectToBeFixed.height;
				else aspectWidth = rectToBeFixed.width;
			}
			else
			{
				if (widthDifference < 0f)
					aspectHeight = rectToBeFixed.height;
				else aspectWidth = rectToBeFixed.width;
			}

			// Half the size change moves the origin so the centre stays fixed; this is negative
			// when the rect grows.
			float widthChange = rectToBeFixed.width - aspectWidth;
			float heightChange = rectToBeFixed.height - aspectHeight;
			rectToBeFixed.x += widthChange * 0.5f;
			rectToBeFixed.y += heightChange * 0.5f;
			rectToBeFixed.width = aspectWidth;
			rectToBeFixed.height = aspectHeight;

			return rectToBeFixed;
		}


		//! Fixes to match aspect ratio of referencRectangle size.
		public static Rect FixAspectRatio(this Rect rectToBeFixed, Rect referenceRectangle, bool allowScaleUp)
		{
			float requiredAspectRatio = referenceRectangle.width / referenceRectangle.height;
			float aspectWidth = rectToBeFixed.height * requiredAspectRatio;
			float aspectHeight = rectToBeFixed.width / requiredAspectRatio;

			float widthDifference = aspectWidth - rectToBeFixed.width;
			if (allowScaleUp)
			{
				if (widthDifference > 0f)
					aspectHeight = rectToBeFixed.height;
				else aspectWidth = rectToBeFixed.width;
			}
			else
			{
				if (widthDifference < 0f)
					aspectHeight = rectToBeFixed.height;
				else aspectWidth = rectToBeFixed.width;
			}

			float widthChange = rectToBeFixed.width - aspectWidth;
			float heightChange = rectToBeFixed.height - aspectHeight;
			rectToBeFixed.x += widthChange * 0.5f;
			rectToBeFixed.y += heightChange * 0.5f;
			rectToBeFixed.width = aspectWidth;
			rectToBeFixed.height = aspectHeight;

			return rectToBeFixed;
		}


		//! When toOrigin is true it will transform rectangle from specified anchor to default bottom left anchor. In other case it will do the opposite.
		public static Rect ApplyAnchor(this Rect rect, TextAnchor anchor, bool toOrigin)
		{
			Vector2 relativeAnchor = anchor.GetRelativeAnchor(toOrigin);
			rect.x += rect.width * relativeAnchor.x;
			rect.y += rect.height * relativeAnchor.y;

			return rect;
		}


		//! Return true if either width or height are near zero.
		public static bool IsEmpty(this Rect rect)
		{
			return Mathf.Approximately(rect.width, 0.0f) || Mathf.Approximately(rect.height, 0.0f);
		}


		//! Checks if width or height is negative and then retransforms rect in new position. In that case, methods return new instance and previous reference should not be used.
		public static Rect MakeSizePozitive(this Rect rect)
		{
			if (rect.width < 0.0f)
			{
				rect.width *= -1.0f;
				rect.x -= rect.width;
			}
			if (rect.height < 0.0f)
			{
				rect.height *= -1.0f;
				rect.y -= rect.height;
			}

			return rect;
		}


		//! Scales both position and size with givien parameter.
		public static Rect Scale(this Rect rect, Vector2 scale)
		{
			rect.position = rect.position.SimpleMultiplication(scale);
			rect.size = rect.size.SimpleMultiplication(scale);

			return rect;
		}
		#endregion
	}
}
