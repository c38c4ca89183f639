using UnityEngine;

/// <summary>
/// A shot's trail: it flies along its direction at its speed, and is gone once it reaches what it
/// hit (or after its length's worth of flight when it hit nothing).
/// </summary>
public class TrailEffect : MonoBehaviour
{
	private const string TAG = "TrailEffect: ";

	private Vector3 _Velocity;
	private float _TimeToLive;

	public void Init(EffectsManager.TrailEffectProperties properties, Vector3 direction)
	{
		_Velocity = direction * properties._Speed;
		_TimeToLive = properties._Speed > 0.0f ? properties._Length / properties._Speed : 0.0f;
	}

	public void Hit(RaycastHit hit, float timeToLive)
	{
		_TimeToLive = timeToLive;
	}

	void Update()
	{
		transform.position += _Velocity * Time.deltaTime;
		_TimeToLive -= Time.deltaTime;

		if (_TimeToLive <= 0.0f)
		{
			Destroy(gameObject);
		}
	}
}
