using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// A value animation that is not a component: while it plays it is updated every frame by a
	/// hidden runner object, in scaled or unscaled time.
	/// </summary>
	public abstract class AnimationBase
	{
		#region Constants -> Private

		private const string TAG = "AnimationBase: ";

		#endregion // Constants -> Private

		#region Delegates

		public delegate void OnAnimStopDelegate(AnimationBase animation);

		#endregion // Delegates

		#region Events -> Public

		public event OnAnimStopDelegate OnAnimStop;

		#endregion // Events -> Public

		#region Fields -> Private

		bool _IgnoreTimeScale;

		#endregion // Fields -> Private

		#region Constructors -> Protected

		protected AnimationBase(bool ignoreTimeScale)
		{
			_IgnoreTimeScale = ignoreTimeScale;
		}

		#endregion // Constructors -> Protected

		#region Methods -> Protected

		protected void Play()
		{
			Runner.Get().Add(this);
		}

		/// <summary>
		/// Ends the animation and raises OnAnimStop.
		/// </summary>
		protected void Stop()
		{
			Runner.Get().Remove(this);

			if (OnAnimStop != null) {
				OnAnimStop(this);
			}
		}

		protected abstract void UpdateAnimation(float deltaTime);

		#endregion // Methods -> Protected

		#region Runner

		/// <summary>
		/// Updates the playing animations; kept across scene loads.
		/// </summary>
		private class Runner : MonoBehaviour
		{
			static Runner _Instance = null;

			List<AnimationBase> _Animations = new List<AnimationBase>();

			public static Runner Get()
			{
				if (_Instance == null) {
					GameObject runnerObject = new GameObject("AnimationBase.Runner");
					DontDestroyOnLoad(runnerObject);
					_Instance = runnerObject.AddComponent<Runner>();
				}
				return _Instance;
			}

			public void Add(AnimationBase animation)
			{
				if (!_Animations.Contains(animation)) {
					_Animations.Add(animation);
				}
			}

			public void Remove(AnimationBase animation)
			{
				_Animations.Remove(animation);
			}

			protected void Update()
			{
				foreach (AnimationBase animation in _Animations.ToArray()) {
					animation.UpdateAnimation(animation._IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
				}
			}
		}

		#endregion // Runner
	}
}
