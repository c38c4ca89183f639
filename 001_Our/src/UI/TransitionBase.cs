using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// A GUI transition: its progress runs from 0 to 1 (forward) or back to 0 (reverse) over
	/// _Duration seconds of unscaled time, and the subclass applies it to its values each frame.
	/// </summary>
	public abstract class TransitionBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "TransitionBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField] protected float _Duration = 0.3f;

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public Action _OnFinished;

		#endregion // Fields -> Public

		#region Fields -> Private

		float _TargetProgress = 1f;
		bool _IsPlaying = false;

		#endregion // Fields -> Private

		#region Properties -> Protected

		protected float Progress { get; set; }

		/// <summary>
		/// A transition that plays forward from the start each time it is enabled.
		/// </summary>
		protected virtual bool PlaysOnEnable
		{
			get { return true; }
		}

		#endregion // Properties -> Protected

		#region Methods -> Public

		public void PlayForward()
		{
			Play(1f);
		}

		public void PlayReverse()
		{
			Play(0f);
		}

		/// <summary>
		/// Jumps to the end of the playing transition.
		/// </summary>
		public void FastForward()
		{
			if (_IsPlaying) {
				Progress = _TargetProgress;
				Finish();
			}
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected abstract void ApplyProgress(float progress);

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void OnEnable()
		{
			if (PlaysOnEnable) {
				Progress = 0f;
				PlayForward();
			}
		}

		protected void LateUpdate()
		{
			if (_IsPlaying) {
				Progress = _Duration > 0f ? Mathf.MoveTowards(Progress, _TargetProgress, Time.unscaledDeltaTime / _Duration) : _TargetProgress;

				if (Progress == _TargetProgress) {
					Finish();
				}
				else {
					ApplyProgress(Progress);
				}
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void Play(float targetProgress)
		{
			_TargetProgress = targetProgress;
			_IsPlaying = true;
		}

		private void Finish()
		{
			_IsPlaying = false;
			ApplyProgress(Progress);

			if (_OnFinished != null) {
				_OnFinished();
			}
		}

		#endregion // Methods -> Private
	}
}
