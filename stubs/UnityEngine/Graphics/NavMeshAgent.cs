// Stand-in for the Unity engine's NavMeshAgent (in UnityEngine, as before Unity 5.5): no navigation.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
	}
}
