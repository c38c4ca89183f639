using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A short GUI animation used by the tutorials and effects: enabling the component plays it
	/// once over _Duration seconds, the position (0 to 1) shaped by _MoveFunction; at the end the
	/// component disables itself and raises OnTransitionFinished.
	/// </summary>
	public abstract class TutorialUITransitionsBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "TutorialUITransitionsBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		protected AnimationCurve _MoveFunction = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField]
		protected float _Duration = 1f;

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public event Action<TutorialUITransitionsBase> OnTransitionFinished;

		#endregion // Fields -> Public

		#region Fields -> Protected

		protected float _NormalizedPosition;

		#endregion // Fields -> Protected

		#region Methods -> Public

		public void RestartTransition()
		{
			enabled = false;
			enabled = true;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected abstract void UpdateTransition();

		protected T GetRegisteredComponent<T>(string componentID) where T : Component
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<T>(this, componentID);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void OnEnable()
		{
			_NormalizedPosition = 0f;
			UpdateTransition();
		}

		protected virtual void OnDisable()
		{
		}

		protected void Update()
		{
			_NormalizedPosition = _Duration > 0f ? Mathf.Clamp01(_NormalizedPosition + Time.deltaTime / _Duration) : 1f;
			UpdateTransition();

			if (_NormalizedPosition >= 1f) {
				enabled = false;

				if (OnTransitionFinished != null) {
					OnTransitionFinished(this);
				}
			}
		}

		#endregion // Unity Methods
	}
}
