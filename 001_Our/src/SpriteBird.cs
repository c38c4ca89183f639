/*
 * Moves the object in a straight line at a slightly randomised constant speed along a direction
 * set from outside.
 */
using UnityEngine;

namespace Our {
	public class SpriteBird : MonoBehaviour {
		private const string TAG = "SpriteBird: ";

		public float _Speed;

		private Vector3 _Direction;


		void Start () {
			_Speed += ( UnityEngine.Random.value - 0.5f ) * 0.2f;
		}

		void Update () {
			transform.position = transform.position + _Direction * _Speed * Time.deltaTime;
		}

		public void SetDirection( Vector3 direction ) {
			// Normalising makes _Speed units per second whatever the length passed in.
			_Direction = Vector3.Normalize( direction );
		}
	}
}
