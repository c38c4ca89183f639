// Stand-in for the Unity engine's UnityEngine.LayerMask. The built-in layers keep their numbers; a name the
// project would define in its tag manager gets the next free user layer (8..31) on first ask.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers)
			{
				int layer;
				if (!s_Layers.TryGetValue(layerName, out layer))
				{
					layer = 8 + s_Layers.Count - 5;
					if (layer > 31) return -1;
					s_Layers[layerName] = layer;
				}
				return layer;
			}
		}
	}
}
