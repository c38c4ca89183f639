/*
 * Moves a value toward an end value at Speed units per second, driven through UpdateAnimation by
 * AnimationBase. Start sets both values and plays. Each update steps the value, reports it and
 * stops once it arrives.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Moves a value from a begin to an end value at Speed units per second, reporting it each
	/// frame through OnProgress.
	/// </summary>
	public class LinearAnimation : AnimationBase
	{
		#region Constants -> Private

		private const string TAG = "LinearAnimation: ";

		#endregion // Constants -> Private

		#region Delegates

		public delegate void OnProgressDelegate(float value);

		#endregion // Delegates

		#region Events -> Public

		public event OnProgressDelegate OnProgress;

		#endregion // Events -> Public

		#region Fields -> Private

		float _Value;
		float _EndValue;

		#endregion // Fields -> Private

		#region Constructors -> Public

		public LinearAnimation(bool ignoreTimeScale) : base(ignoreTimeScale) { }

		#endregion // Constructors -> Public

		#region Properties -> Public

		public float Speed { get; set; } = 1f;

		#endregion // Properties -> Public

		#region Methods -> Public

		public void Start(float beginValue, float endValue)
		{
			_Value = beginValue;
			_EndValue = endValue;
			Play();
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void UpdateAnimation(float deltaTime)
		{
			// MoveTowards never overshoots: from 0 to 1 at Speed 2 with 0.1 s frames the value
			// goes 0.2, 0.4, … and lands on 1 in the fifth frame.
			_Value = Mathf.MoveTowards(_Value, _EndValue, Speed * deltaTime);

			if (OnProgress != null) {
				OnProgress(_Value);
			}

			// The exact comparison holds because the last step returns the end value itself, and
			// that value is reported before Stop.
			if (_Value == _EndValue) {
				Stop();
			}
		}

		#endregion // Methods -> Protected
	}
}
