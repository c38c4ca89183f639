// Stand-in for the Unity engine's UnityEngine.Material: a name, a shader name and a colour; nothing is rendered.
namespace UnityEngine
{
	public class Material : Object
	{
		[SerializeField] string m_ShaderName = "";
		[SerializeField] Color m_Color = Color.white;

		public Material(Material source)
		{
			name = source.name;
			m_ShaderName = source.m_ShaderName;
			m_Color = source.m_Color;
		}

		internal Material() { }

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
