/*
 * Drives the lifetime of a particle effect built from the first ParticleSystem found on the object
 * or its children. Enabling the object restarts the system and records the start time, and
 * disabling stops it. Every LateUpdate, the current mode decides whether to stop emission, destroy
 * the object or wait. Elapsed time is measured with Time.timeSinceLevelLoad from the last
 * ForcePlay. On destruction the effect unregisters itself from the EffectsManager when Get returns
 * one.
 */
using UnityEngine;
using Our.Effects;
using Our;

public class ParticleEffect : MonoBehaviour {
	private const string TAG = "ParticleEffect: ";

	public enum ParticleEffectMode {
		DestroyWhenFinished,
		DestroyAfterTime,
		DontDestroy,
		DontStop
	}

	/// <summary>
	/// Defaults to DestroyWhenFinished, the first enum member, until one of the Set...Mode methods
	/// is called.
	/// </summary>
	protected ParticleEffectMode _Mode;
	private float _StartDelay;
	private float _EffectStartTime;
	private float _DestroyAfterSeconds;
	private ParticleSystem _MainParticleSystem;

	public ParticleEffectMode Mode {
		get { return _Mode; }
	}

	void Awake() {
		_MainParticleSystem = this.GetComponentInChildren<ParticleSystem>();

		if (_MainParticleSystem == null) {
			Debug.LogError("ParticleEffect: Particle system not found: " + gameObject.name);
		}

	}

	void LateUpdate ()
	{
		switch(_Mode){
			case ParticleEffectMode.DontDestroy:{
				HandleDontDestroyMode();
				break;
			}
			case ParticleEffectMode.DestroyWhenFinished:{
				HandleDestroyWhenFinishedMode();
				break;
			}
			case ParticleEffectMode.DestroyAfterTime:{
				HandleDestroyAfterTimeMode();
        		break;
			}
			case ParticleEffectMode.DontStop:{
				HandleDontStop();
				break;
			}
			default:{
				Debug.LogError("ParticleEffect: Unknown mode!" );
				break;
			}
		}
	}


	void OnDisable(){
		ForceStop();
	}

	void OnEnable(){
		ForcePlay();
	}

	void OnDestroy() {
		if ( EffectsManager.Get() != null ) {
			EffectsManager.Get().UnregisterParticleEffect( this );
		}
	}

	private bool HandleDontDestroyMode(){
		// Stops once the elapsed time reaches the effect duration but keeps the object, so it can
		// be replayed with ForcePlay.
		if(_MainParticleSystem.isPlaying && GetEffectDuration() <= (Time.timeSinceLevelLoad - _EffectStartTime) - _StartDelay){
			ForceStop();
		}
		return true;
	}

	private bool HandleDestroyAfterTimeMode(){
		if(Time.timeSinceLevelLoad - _EffectStartTime >= _StartDelay + _DestroyAfterSeconds){

			ForceStop();

			// Emission has stopped but live particles may remain; the check repeats every frame,
			// so the object is destroyed on the first frame the count reaches zero.
			if(_MainParticleSystem.particleCount == 0){
				GameObject.Destroy(gameObject);
			}
		}
		return true;
	}

	private bool HandleDestroyWhenFinishedMode(){
		if(GetEffectDuration() <= (Time.timeSinceLevelLoad - _EffectStartTime) - _StartDelay){

			ForceStop();
			if(_MainParticleSystem.particleCount == 0){
				GameObject.Destroy(gameObject);
			}

		}
		return true;
	}

	private bool HandleDontStop(){
		// Destroys only after the system has stopped, on its own or through ForceStop, and its
		// last particle has died.
		if(_MainParticleSystem.particleCount == 0 && !_MainParticleSystem.isPlaying){
			GameObject.Destroy(gameObject);
		}
		return true;
	}

	/// <summary>
	/// Example: a 2.0 s system gives 2.0 - 0.0333 = 1.9667 s, one 30 fps frame earlier.
	/// </summary>
	protected float GetEffectDuration(){
		// Without a system the returned value always exceeds the elapsed time, so the duration
		// checks never trigger.
		if(_MainParticleSystem == null){
			return Time.timeSinceLevelLoad + 1; // count to infinity
		}

		return _MainParticleSystem.duration - (1.0f / 30.0f); //because particle system duration is from 0 to GetEffectDuration() time inclusive
	}

	//API
	public bool IsPlaying(){
		return _MainParticleSystem.isPlaying;
	}

	public void ForcePlay(){
		if(_MainParticleSystem == null){
			Debug.LogWarning("ParticleEffect: Particle System not found on object: " + gameObject.name + " check prefab! " );
			return;
		}
		// Resetting the start time here restarts the mode timers on each enable or replay.
		_EffectStartTime = Time.timeSinceLevelLoad;
		_MainParticleSystem.time = 0.0f;
		_MainParticleSystem.Play(true); //restart the particle system if it was played before
	}
	public void ForceStop(){
		if(_MainParticleSystem == null){
			Debug.LogWarning("ParticleEffect: Particle System not found on object: " + gameObject.name + " check prefab! " );
			return;
		}
		_MainParticleSystem.Stop(true);
	}

	//inline API
	public void SetDontDestroyMode(){
		_Mode = ParticleEffectMode.DontDestroy;
	}
	public void SetDestroyWhenFinishedMode(){
		_Mode = ParticleEffectMode.DestroyWhenFinished;
	}
	public void SetDestroyAfterTimeMode(float timeTillDestroyed){
		_Mode = ParticleEffectMode.DestroyAfterTime;
		_DestroyAfterSeconds = timeTillDestroyed;
	}
	public void SetDontStopMode(){
		_Mode = ParticleEffectMode.DontStop;
	}
}
