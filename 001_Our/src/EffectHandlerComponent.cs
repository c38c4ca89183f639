/*
 * Holds a bullet-hit particle prefab reference set on the component.
 */
using UnityEngine;
using Our;

public class EffectHandlerComponent : MonoBehaviour {
	public GameObject _BulletHitParticlesPrefab;
}
