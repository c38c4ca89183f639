/*
 * Keeps a flock of bird sprites crossing a rectangular area. Start spawns _InitialBirdsCount
 * birds, and Update adds one each time the timer passes _SpawnDelaySeconds. Each bird appears just
 * inside a random edge of _WorldBounds, heading toward a random point in the area. Birds that
 * leave the bounds are removed from the tracked list and destroyed. A static instance is exposed
 * through Get.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Weapons;
using Our.Effects;
using Our.Cameras;

namespace Our {
	public class SpriteBirdManager : MonoBehaviour {
		private const string TAG = "SpriteBirdManager: ";

		static SpriteBirdManager _Instance;

		[SerializeField] protected int _InitialBirdsCount = 4;
		[SerializeField] protected float _SpawnDelaySeconds = 20.0f;
		[SerializeField] protected List<GameObject> _BirdPrefabs;
		[SerializeField] protected Bounds _WorldBounds;

		private float _TimeSiceLastSpawn;
		private List<SpriteBird> _SpawnedBirds = new List<SpriteBird>();

		static public SpriteBirdManager Get() {
			return _Instance;
		}

		void Awake() {
			if ( _Instance == null ) {
				_Instance = this;
			} else {
				Debug.LogError( "SpriteBirdManager: Instance already exists on GameObject: " + gameObject.name );
				return;
			}
		}

		void Start() {
			for ( int i = 0; i < _InitialBirdsCount; ++i ) {
				SpawnPrefabOnEdge();
			}
		}

		void Update () {
			_TimeSiceLastSpawn += Time.deltaTime;
			// The timer resets to zero rather than subtracting the delay, so any overshoot is
			// dropped.
			if ( _TimeSiceLastSpawn > _SpawnDelaySeconds ) {
				_TimeSiceLastSpawn = 0;
				SpawnPrefabOnEdge();
			}

			// Iterating backwards keeps the remaining indices valid after RemoveAt.
			for ( int i = _SpawnedBirds.Count - 1; i >= 0; --i ) {
				var bird = _SpawnedBirds[ i ].gameObject;
				if ( IsOutsideBounds( bird.transform.position ) ) {
					_SpawnedBirds.RemoveAt( i );
					GameObject.Destroy( bird.gameObject );
				}
			}
		}

		private bool IsOutsideBounds( Vector3 pos ) {
			return !_WorldBounds.Contains( pos );
		}

		private void SpawnPrefabOnEdge() {
			if ( _BirdPrefabs.Count <= 0 ) {
				return;
			}
			int index = UnityEngine.Random.Range( 0, _BirdPrefabs.Count );
			GameObject bird = GameObject.Instantiate( _BirdPrefabs[ index ] );
			bird.transform.parent = this.transform;
			bird.transform.Reset();
			bird.transform.position = GetRandomEdgePos();
			SpriteBird birdComp = bird.GetComponent<SpriteBird>();
			if ( birdComp == null ) {
				Debug.LogError( "SpriteBirdManager: Object:" + _BirdPrefabs[ index ].name + " has no SpriteBird component attached." );
				// The instance stays in the scene but is not added to the tracked list.
				return;
			}
			// The target and the spawn point both use the centre's height, so the direction lies
			// in the horizontal plane.
			Vector3 randomPos = _WorldBounds.center + new Vector3( Random.Range( -_WorldBounds.extents.x, _WorldBounds.extents.x ), 0, Random.Range( -_WorldBounds.extents.z, _WorldBounds.extents.z ) );
			Vector3 dir = ( randomPos - bird.transform.position );
			birdComp.SetDirection( dir );
			// Points the object's forward axis up and its up axis along the travel direction.
			bird.transform.rotation = Quaternion.LookRotation( Vector3.up, dir );
			_SpawnedBirds.Add( birdComp );
		}

		private Vector3 GetRandomEdgePos() {
			// Edges: 0 is the -z side, 1 the -x side, 2 the +z side, 3 the +x side. Example:
			// centre at the origin with extents x 10 and z 5, edge 3 gives (10, 0, z), which is
			// then pulled in to (9.9, 0, 0.99z).
			int edgeIndex = Random.Range( 0, 4 );
			float edgeValue = Random.Range( -_WorldBounds.extents.x, _WorldBounds.extents.x ),
			fixedValue = 0,
			edgeValue2 = Random.Range( -_WorldBounds.extents.z, _WorldBounds.extents.z );
			Vector3 pos = Vector3.zero;
			if ( edgeIndex == 0 ) {
				pos = _WorldBounds.center + new Vector3( edgeValue , fixedValue, -_WorldBounds.extents.z );
			}
			if ( edgeIndex == 1 ) {
				pos = _WorldBounds.center + new Vector3( -_WorldBounds.extents.x, fixedValue, edgeValue2 );
			}
			if ( edgeIndex == 2 ) {
				pos = _WorldBounds.center + new Vector3( edgeValue , fixedValue, _WorldBounds.extents.z );
			}
			if ( edgeIndex == 3 ) {
				pos = _WorldBounds.center + new Vector3( _WorldBounds.extents.x, fixedValue, edgeValue2 );
			}
			// Scales the offset from the centre towards the centre. This places it just inside
			// the edges, so Update does not remove the bird at once.
			return _WorldBounds.center + ( pos - _WorldBounds.center ) * 0.99f;
		}

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube( _WorldBounds.center, _WorldBounds.size );
		}
	}
}
