// Stand-in for the Unity engine's UnityEngine.Material: a name; nothing is rendered.
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Material source)
		{
			name = source.name;
		}

		internal Material() { }
	}
}
