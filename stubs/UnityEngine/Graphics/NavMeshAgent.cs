// Stand-in for the Unity engine's NavMeshAgent (in UnityEngine, as before Unity 5.5): holds its settings; no navigation.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		public float speed { get; set; } = 3.5f;
		public Vector3 destination { get; set; }
		public bool isStopped { get; set; }
	}
}
