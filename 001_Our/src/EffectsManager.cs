using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that spawns particle and trail effects. Get() returns whichever instance ran Awake
/// last, so only one should exist in a scene.
/// </summary>
public class EffectsManager : MonoBehaviour
{
	//
	// Data types
	// -----------

	// Settings for trail effect
	[System.Serializable]
	public class TrailEffectProperties
	{
		public Material _Material;
		public float _Speed = 100.0f;
		public float _Length = 10.0f;
		public float _StartWidth = 0.02f;
		public float _EndWidth = 0.05f;
	}

	//
	// Constants
	// ---------

	private const string TAG = "EffectsManager: ";

	// Default spawn effect attach type
	private const Our.EffectType _DefaultEffectType = Our.EffectType.Particles;

	//
	// Exposed member data
	// -------------------

	// List of active particle effects
	[SerializeField]
	protected List<ParticleEffect> _ParticleEffects;

	//
	// Static members
	// -----------------

	// Reference to the instance object
	private static EffectsManager _Instance = null;

	//
	// Members
	// -------

	// Parent object for all trail effects
	private GameObject _TrailEffectsHolderObject = null;

	// Parent object for particle effects
	private GameObject _ParticleEffectsHolderObject = null;

	//
	// Construct / Destruct
	// ------------------

	private void Awake()
	{
		//
		// This class is singleton
		_Instance = this;
	
		//
		// Create a list for holding individual effects
		_ParticleEffects = new List<ParticleEffect>();
	
		//
		// Create a parent object for all trail effects
		_TrailEffectsHolderObject = new GameObject( "trail_effects_holder" );
		// Holders sit at the origin with no rotation, so parenting a world-placed effect under
		// them keeps its world pose.
		_TrailEffectsHolderObject.transform.position = Vector3.zero;
		_TrailEffectsHolderObject.transform.rotation = Quaternion.identity;

		//
		// Create a parent object for all particle effects
		_ParticleEffectsHolderObject = new GameObject( "particle_effects_holder" );
		_ParticleEffectsHolderObject.transform.position = Vector3.zero;
		_ParticleEffectsHolderObject.transform.rotation = Quaternion.identity;
	}

	// Return reference to the instance
	public static EffectsManager Get()
	{
		// Callers dereference the result directly, so a missing manager is logged here and then
		// fails at the call site.
		if( _Instance == null )
		{
			Debug.Log( "No Effects Manager available. Check GameController object!" );
		}

		return _Instance;
	}

	//
	// Accessors
	// ---------

	// Register a new particle effect
	protected bool RegisterParticleEffect( ParticleEffect particleEffect )
	{
		// Duplicates are rejected so that one Remove in UnregisterParticleEffect always clears the
		// effect completely.
		if( _ParticleEffects.Contains( particleEffect ) == true )
		{
			Debug.LogWarning( TAG + "ParticleEffect already registered!" );
			return false;
		}

		_ParticleEffects.Add( particleEffect );

		return true;
	}

	// Remove a particle effect from the list
	public bool UnregisterParticleEffect( ParticleEffect particleEffect )
	{
		// Returns false when the effect was never registered or was already removed.
		return _ParticleEffects.Remove( particleEffect );
	}

	//
	// Methods
	// -------

	// Create a new particle effect instance in the world space
	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Vector3 worldPosition,		// The position where the effect will appear
		Quaternion worldRotation )	// Rotation of the effect
	{
		return SpawnParticleEffect( effectPrefab, worldPosition, worldRotation, 1.0f );
	}

	/// <summary>
	/// Scale multiplies the prefab's own local scale rather than replacing it. For example, a
	/// prefab at 2 with scale 0.5 ends up at 1.
	/// </summary>
	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Vector3 worldPosition,		// The position where the effect will appear
		Quaternion worldRotation,	// Rotation of the effect
		float scale )				// Scalar
	{
		//
		// Check if everything is intialized
		if( effectPrefab == null )
		{
			return null;
		}

		//
		// Create effect instance
		GameObject effectObject = Instantiate( effectPrefab, worldPosition, worldRotation ) as GameObject;

		//
		// Check if the effect is instantiated
		if( effectObject != null )
		{
			// Only for fancy looking in the hierarchy :)
			effectObject.name = "particle_effect_" + effectObject.name;

			// Rescale effect and set different parent for the effect
			effectObject.transform.localScale *= scale;
			// Re-parenting happens after the scale is set, so the world size stays the same under
			// the unscaled holder.
			effectObject.transform.parent = _ParticleEffectsHolderObject.transform;
		
			//
			// Add effect controller
			ParticleEffect particleEffect = effectObject.AddComponent<ParticleEffect>();

			//
			// Register in the manager
			RegisterParticleEffect( particleEffect );

			return particleEffect;
		}

		return null;
	}

	// Create a new particle effect instance hooked to the target
	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Component target,			// Object to spawn effect at
		Our.EffectType effectType )	// Object sub-entity type to spawn effect at
	{
		// The effect is placed once at the target's current pose and does not follow the target
		// afterwards.
		Transform effectTargetTransform = Our.EffectTarget.GetEffectTargetTransform( target, effectType );

		return SpawnParticleEffect( effectPrefab, effectTargetTransform.position, effectTargetTransform.rotation );
	}

	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Component target,			// Object to spawn effect at
		Our.EffectType effectType,	// Object sub-entity type to spawn effect at
		float scale )				// Scalar
	{
		Transform effectTargetTransform = Our.EffectTarget.GetEffectTargetTransform( target, effectType );

		return SpawnParticleEffect( effectPrefab, effectTargetTransform.position, effectTargetTransform.rotation, scale );
	}

	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Component target )			// Object to spawn effect at
	{
		return SpawnParticleEffect( effectPrefab, target, _DefaultEffectType );
	}

	public ParticleEffect SpawnParticleEffect(
		GameObject effectPrefab,	// Effect prefab
		Component target,			// Object to spawn effect at
		float scale )				// Scalar
	{
		return SpawnParticleEffect( effectPrefab, target, _DefaultEffectType, scale );
	}

	/// <summary>
	/// Unlike the world-space overloads, this one attaches the effect to the target and has no
	/// null-prefab check, so a null prefab reaches Instantiate.
	/// </summary>
	public ParticleEffect SpawnParticleEffect<EffectHandler>(
		GameObject effectPrefab,	// Effect prefab
		GameObject attachTo,		// Object to attach effect to
		Our.EffectType effectType )	// Object sub-entity type to attach effect to
		where EffectHandler : ParticleEffect  // Class type to use to control the VFX. Must be derived from the ParticleEffect class
	{
		//
		// Create effect instance
		GameObject effectObject = (GameObject)Instantiate( effectPrefab );

		//
		// Check if the effect is instantiated
		if( effectObject != null )
		{
			// Assign effect parent and reset its local position
			effectObject.transform.parent = Our.EffectTarget.GetEffectTargetTransform( attachTo, effectType );
			// Local position is reset after parenting, so the effect sits exactly on the attach
			// point. Rotation and scale keep the prefab's values.
			effectObject.transform.localPosition = Vector3.zero;

			// Only for fancy looking in the hierarchy :)
			effectObject.name = "particle_effect_" + effectObject.name;

			//
			// Add effect controller
			ParticleEffect particleEffect = (ParticleEffect)effectObject.AddComponent<EffectHandler>();

			//
			// Register in the manager
			RegisterParticleEffect( particleEffect );

			return particleEffect;
		}

		return null;
	}

	// Create a new particle effect instance in the world space, at the origin
	public ParticleEffect SpawnParticleEffect<EffectHandler>(
		GameObject effectPrefab )	// Effect prefab
		where EffectHandler : ParticleEffect
	{
		return SpawnParticleEffect( effectPrefab, Vector3.zero, Quaternion.identity );
	}

	public ParticleEffect SpawnParticleEffect<EffectHandler>(
		GameObject effectPrefab,	// Effect prefab
		GameObject attachTo )		// Object to attach effect to
		where EffectHandler : ParticleEffect  // Class type to use to control the VFX. Must be derived from the ParticleEffect class
	{
		return SpawnParticleEffect<EffectHandler>( effectPrefab, attachTo, _DefaultEffectType );
	}

	/// <summary>
	/// If start equals end, the direction is the zero vector and LookRotation gets a zero forward.
	/// </summary>
	public TrailEffect SpawnTrailEffect( Vector3 startWorldPosition, Vector3 endWorldPosition, TrailEffectProperties properties )
	{
		//
		// Get trail direction
		Vector3 trailDir = ( endWorldPosition - startWorldPosition ).normalized;

		//
		// Create trail effect
		GameObject effectObject = new GameObject( "trail_effect_" + properties._Material.name );
		effectObject.transform.parent = _TrailEffectsHolderObject.transform;
		effectObject.transform.localScale = Vector3.one;
		effectObject.transform.position = startWorldPosition;
		effectObject.transform.rotation = Quaternion.LookRotation( trailDir );

		// Add rigidbody for movement controlling
		effectObject.AddComponent<Rigidbody>();
		// Gravity is off so the trail can travel in a straight line along trailDir.
		effectObject.GetComponent<Rigidbody>().useGravity = false;

		//
		// Add trail effect script
		TrailEffect trailEffect = effectObject.AddComponent<TrailEffect>();
		trailEffect.Init( properties, trailDir );

		//
		// Check for a hitpoint and set it as a target for the trail
		RaycastHit raycastHit;
		// Hit is only set when the line meets a collider. Otherwise the trail just flies with no
		// target.
		if( Physics.Linecast( startWorldPosition, endWorldPosition, out raycastHit ) )
		{
			// Get trail lifetime based on target hit
			float trailTimeToLive = Vector3.Distance( startWorldPosition, endWorldPosition ) / properties._Speed;

			// Set target
			trailEffect.Hit( raycastHit, trailTimeToLive );
		}

		return trailEffect;
	}
}
