/*
 * Setting DestinationPosition starts the motion. Each LateUpdate then steps a damped spring with
 * unscaled delta time, so it keeps moving while Time.timeScale is 0. The step applies to local or
 * world position, as TransitionLocalPosition chooses, until the object settles and snaps onto the
 * destination. The update event fires on every moving frame, including the final snap.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Pulls its object to DestinationPosition on a damped spring, raising an event on every
	/// frame it moves.
	/// </summary>
	public class SpringTransformTransition : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "SpringTransformTransition: ";

		/// <summary>
		/// Below this distance and speed the object rests at the destination.
		/// </summary>
		private const float RestThreshold = 0.01f;

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField] float _Stiffness = 200f;
		[SerializeField] float _Damping = 25f;

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public Action _OnSpringTransformTransitionUpdate;

		#endregion // Fields -> Public

		#region Fields -> Private

		Vector3 _DestinationPosition;
		Vector3 _Velocity = Vector3.zero;
		bool _IsMoving = false;

		#endregion // Fields -> Private

		#region Properties -> Public

		/// <summary>
		/// Switching this mid-transition makes the spring read the other space's position while the
		/// destination keeps the same numbers.
		/// </summary>
		public bool TransitionLocalPosition { get; set; }

		public Vector3 DestinationPosition
		{
			set
			{
				_DestinationPosition = value;
				_IsMoving = true;
			}
		}

		#endregion // Properties -> Public

		#region Unity Methods

		protected void LateUpdate()
		{
			if (!_IsMoving) {
				return;
			}

			float deltaTime = Time.unscaledDeltaTime;
			Vector3 position = TransitionLocalPosition ? transform.localPosition : transform.position;

			// Velocity is updated first and the new value moves the position. For example, with
			// stiffness 200 and damping 25, an object at rest 1 unit away with a 0.02 s frame
			// gains velocity 200 × 0.02 = 4 and moves 4 × 0.02 = 0.08 units.
			_Velocity += ((_DestinationPosition - position) * _Stiffness - _Velocity * _Damping) * deltaTime;
			position += _Velocity * deltaTime;

			// Squared lengths are compared against 0.01, so rest comes below 0.1 units of distance
			// and 0.1 units per second of speed.
			if ((_DestinationPosition - position).sqrMagnitude < RestThreshold && _Velocity.sqrMagnitude < RestThreshold) {
				position = _DestinationPosition;
				_Velocity = Vector3.zero;
				_IsMoving = false;
			}

			if (TransitionLocalPosition) {
				transform.localPosition = position;
			}
			else {
				transform.position = position;
			}

			if (_OnSpringTransformTransitionUpdate != null) {
				_OnSpringTransformTransitionUpdate();
			}
		}

		#endregion // Unity Methods
	}
}
