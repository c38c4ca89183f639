/*
 * Sprite geometry helpers: normalized texture coordinates, texture pixels per world unit, the
 * pivot as a fraction of the bounds, and the sprite's world-size rectangle placed around that
 * pivot. CalcRectInScene builds on CalcRelativePivot.
 */
using UnityEngine;


namespace Our
{
	public static class SpriteExtensions
	{
		private const string TAG = "SpriteExtensions: ";


		public static Rect CalcTexCoords(this Sprite sprite)
		{
			Rect texCoords = new Rect(0f, 0f, 0f, 0f);
			// A missing sprite or texture logs an error, and an all-zero rect is returned.
			if (sprite == null || sprite.texture == null)
			{
				Debug.LogError(TAG + "Empty sprite data!");
			}
			else
			{
				texCoords = sprite.textureRect;
				// Dividing by the texture size gives 0..1 coordinates: textureRect (64, 0, 32, 32)
				// in a 256 x 128 texture becomes (0.25, 0, 0.125, 0.25).
				texCoords.x /= (float) sprite.texture.width;
				texCoords.y /= (float) sprite.texture.height;
				texCoords.width /= (float) sprite.texture.width;
				texCoords.height /= (float) sprite.texture.height;
			}

			return texCoords;
		}


		public static float CalcPixelsToUnits(this Sprite sprite)
		{
			// Texture pixels across are divided by the world-space width of the bounds.
			return sprite.textureRect.width / sprite.bounds.size.x;
		}


		public static Vector2 CalcRelativePivot(this Sprite sprite)
		{
			Vector2 pivot;
			// Example: bounds with center (0, 0.5) and size (1, 1) have extents (0.5, 0.5), so the
			// pivot is (0.5, 0). Only x and y survive the Vector2 conversion.
			pivot = sprite.bounds.extents - sprite.bounds.center;
			pivot.x = pivot.x / sprite.bounds.size.x;
			pivot.y = pivot.y / sprite.bounds.size.y;

			return pivot;
		}


		public static Rect CalcRectInScene(this Sprite sprite)
		{
			Rect rect = new Rect();
			rect.size = sprite.rect.size / sprite.pixelsPerUnit;
			// Negating the pivot scaled by the size places the pivot at the origin.
			rect.position = -sprite.CalcRelativePivot().SimpleMultiplication(rect.size);

			return rect;
		}
	}
}
