/*
 * Holds two Inspector-assigned particle prefab references for other components to spawn.
 */
using UnityEngine;

namespace Our
{
	public class MedicVfxParticles : MonoBehaviour
    {
        private const string TAG = "MedicVfxParticles: ";


        [SerializeField]
        public GameObject _MedicHealingParticlesPrefab;
        [SerializeField]
        public GameObject _TargetHealingParticlesPrefab;
    }
}
