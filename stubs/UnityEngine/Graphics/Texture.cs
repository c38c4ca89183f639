// Stand-in for the Unity engine's UnityEngine.Texture and Texture2D: a size and a name; no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] int m_Width = 1;
		[SerializeField] int m_Height = 1;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() { }
	}
}
