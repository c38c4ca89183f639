// Stand-in for the Unity engine's renderers (Renderer, MeshRenderer, SpriteRenderer, SkinnedMeshRenderer): hold their
// settings; bounds are worked out from the transform (and the sprite / local bounds); nothing is rendered.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material material { get; set; }
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }

		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		//! The world-space box around the local bounds (scaled; rotation ignored).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		protected override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : base.LocalBounds; } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds { get; set; }

		protected override Bounds LocalBounds { get { return localBounds; } }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
