// Stand-in for the Unity engine's UnityEngine.Sprite: a rect of a texture with a pivot and pixels-per-unit; no pixels.
namespace UnityEngine
{
	public class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] float m_PixelsPerUnit = 100f;

		//! A blank placeholder: a 1x1 texture, centred pivot.
		internal Sprite() { m_Texture = new Texture2D(1, 1); }

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Rect textureRect { get { return m_Rect; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		//! Local bounds in units, the pivot at the origin.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
