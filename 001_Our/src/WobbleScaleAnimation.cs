/*
 * Spring-based scale wobble. AddImpulse only adds to the velocity. Each Update then steps a damped
 * spring on the offset using scaled frame time, and sets the scale to the base scale times (1 +
 * offset).
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Wobbles its object's scale after each impulse: a damped spring around the scale it had when
	/// it woke up.
	/// </summary>
	public class WobbleScaleAnimation : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "WobbleScaleAnimation: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField] float _Impulse = 2f;
		[SerializeField] float _Stiffness = 300f;
		[SerializeField] float _Damping = 10f;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		Vector3 _BaseScale = Vector3.one;
		float _Offset = 0f;
		float _Velocity = 0f;

		#endregion // Fields -> Private

		#region Methods -> Public

		public void AddImpulse()
		{
			_Velocity += _Impulse;
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected void Awake()
		{
			// The base scale is captured once. Scale changes made by other code after Awake are
			// overwritten while wobbling.
			_BaseScale = transform.localScale;
		}

		protected void Update()
		{
			// At rest nothing is written, so the scale is left alone.
			if (_Offset == 0f && _Velocity == 0f) {
				return;
			}

			float deltaTime = Time.deltaTime;
			// Velocity is updated before the offset uses it. With offset 0, velocity 2 and dt
			// 0.016, velocity becomes 1.68 and offset 0.0269, giving a scale of about ×1.027.
			_Velocity += (-_Offset * _Stiffness - _Velocity * _Damping) * deltaTime;
			_Offset += _Velocity * deltaTime;

			// Tiny motion snaps to exact rest, so the early return above takes over.
			if (Mathf.Abs(_Offset) < 0.001f && Mathf.Abs(_Velocity) < 0.001f) {
				_Offset = 0f;
				_Velocity = 0f;
			}

			transform.localScale = _BaseScale * (1f + _Offset);
		}

		#endregion // Unity Methods
	}
}
