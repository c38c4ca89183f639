// Stand-in for the Unity engine's UnityEngine.Collider, BoxCollider and Rigidbody: hold their settings; no physics.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		//! The world-space box around the local box (scaled; rotation ignored).
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		protected override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public sealed class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
	}
}
