/*
 * Drives one flying currency icon. Initialize places the icon at a start point and picks a random
 * burst offset, end scale and delay. It then sets a two-stage position transition: first from the
 * start to the burst spot, then from the start position to an end target transform. AnimateExplode
 * sets the explode animator flag and starts a coroutine that sets the main flag once unscaled time
 * reaches TimeToApproachEndTarget. Animator_FinishAnimation forwards to the callback stored by
 * Initialize. Awake must run before Initialize, because Awake resolves the animator and the
 * transitions by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GainedCurrencyAnimIndicator : MonoBehaviour
	{
		#region Consts

		private const string TAG = "GainedCurrencyAnimIndicator: ";

		#endregion

		#region Types

		/// <summary>
		/// Callback type that receives the indicator whose animation ended, so one handler can
		/// serve many indicators.
		/// </summary>
		public delegate void OnAnimationFinishedDelegate(GainedCurrencyAnimIndicator icon);

		#endregion

		#region Classes

		/// <summary>
		/// Binds two animator bool parameters, one for the explode phase and one for the main
		/// flight; RegisterProperties adds both to the base controller's property set.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			#region Properties

			public GUIAnimatorBoolProperty _AnimateExplode = new GUIAnimatorBoolProperty("animate_explode");
			public GUIAnimatorBoolProperty _AnimateMain = new GUIAnimatorBoolProperty("animate_main");

			#endregion

			#region Methods

			protected override void RegisterProperties()
			{
				AddProperty(_AnimateExplode);
				AddProperty(_AnimateMain);
			}

			#endregion
		}

		#endregion

		#region Fields

		/// <summary>
		/// ID strings that UpdateComponentsWithID resolves through NewRequiredComponentsWithID;
		/// each attribute states the component type expected and marks it as required.
		/// </summary>
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Animator), isRequired:true)]
		private string _AnimatorComponentID = "animator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(ScaleTransition), isRequired:true)]
		private string _ScaleTransitionComponentID = "scale_transition";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(CombinedRectScreenTransition), isRequired:true)]
		private string _PositionTransitionComponentID = "position_transition";

		[NonSerialized]
		private Animator _Animator;
		[NonSerialized]
		private ScaleTransition _ScaleTransition;
		[NonSerialized]
		private CombinedRectScreenTransition _PositionTransition;

		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		/// <summary>
		/// Ranges sampled once per Initialize: burst distance from the start point, extra delay
		/// before the main flight, and uniform end scale, which defaults to exactly 1.
		/// </summary>
		[SerializeField]
		private FloatRange _ExplodeRadiusRange = new FloatRange();
		[SerializeField]
		private FloatRange _DelayRange = new FloatRange();
		[SerializeField]
		private FloatRange _ScaleRange = new FloatRange(1, 1);

		[NonSerialized]
		private NewRequiredComponentsWithID _NewComponentsWithID;

		/// <summary>
		/// Set by Initialize and invoked by Animator_FinishAnimation; when it is null, finishing is
		/// silently ignored.
		/// </summary>
		private OnAnimationFinishedDelegate _OnAnimationFinished;

		#endregion

		#region Properties

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Unscaled time at which the main flight may start; GainedCurrencyAnimScreen also orders
		/// the indicators' sibling indexes by it.
		/// </summary>
		public float TimeToApproachEndTarget {get; private set;}

		#endregion

		#region Methods

		private void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_ScaleTransition = NewComponentsWithID.GetRegisteredComponent<ScaleTransition>(_ScaleTransitionComponentID);
			_PositionTransition = NewComponentsWithID.GetRegisteredComponent<CombinedRectScreenTransition>(_PositionTransitionComponentID);
		}

		public void Initialize(Transform startPoint, Transform endPoint, OnAnimationFinishedDelegate onAnimationFinished)
		{
			_OnAnimationFinished = onAnimationFinished;

			// The random point is normalized to a unit direction, so the offset length is exactly
			// the sampled radius; for example, a range of 50 to 100 gives a point 50 to 100 units
			// away in a random direction, with z left at 0.
			Vector3 positionOffset = UnityEngine.Random.insideUnitCircle.normalized * _ExplodeRadiusRange.Random();
			// The start point is converted into the position transition's parent space, so every
			// Begin and End value below is relative to that parent.
			Vector3 startPositionInParent = startPoint.TransformWorldPosToParentRelativePos(_PositionTransition.transform.parent);

			// Both targets are cleared and fixed values are set for the first stage, which runs
			// from the start to the start plus the offset.
			_PositionTransition.FirstTransition.BeginValueTarget = null;
			_PositionTransition.FirstTransition.BeginValue = startPositionInParent;
			_PositionTransition.FirstTransition.EndValue = startPositionInParent + positionOffset;
			_PositionTransition.FirstTransition.EndValueTarget = null;

			_ScaleTransition.EndValue = UnityEngine.Vector3.one * _ScaleRange.Random();

			// The second stage begins at the start position again and ends at the endPoint
			// transform; no EndValue is set for it here.
			_PositionTransition.SecondTransition.BeginValueTarget = null;
			_PositionTransition.SecondTransition.BeginValue = startPositionInParent;
			_PositionTransition.SecondTransition.EndValueTarget = endPoint;

			// In play mode both flags are reset and the animator is stepped by one second, so it
			// evaluates the cleared flags at once instead of on its next frame.
			if(Application.isPlaying)
			{
				_AnimatorController._AnimateExplode.SetValue(false);
				_AnimatorController._AnimateMain.SetValue(false);
				_Animator.Update(1.0F);
			}

			// The delay is measured from now in unscaled time, so a changed timeScale does not
			// stretch it; for example, time 10.0 plus a sampled 0.3 gives 10.3.
			TimeToApproachEndTarget = Time.unscaledTime + _DelayRange.Random();
		}

		public void AnimateExplode()
		{
			_AnimatorController._AnimateExplode.SetValue(true);
			StartCoroutine(DelayCoroutine());
		}

		/// <summary>
		/// Polls once per frame until the stored time has passed, then starts the main phase; if
		/// that time has already passed, the flag is set on the first run.
		/// </summary>
		private IEnumerator DelayCoroutine()
		{
			while(TimeToApproachEndTarget > Time.unscaledTime)
			{
				yield return null;
			}
			_AnimatorController._AnimateMain.SetValue(true);
		}

		#region Animator

		public void Animator_FinishAnimation()
		{
			if(_OnAnimationFinished != null)
			{
				_OnAnimationFinished(this);
			}
		}

		#endregion

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// Components are resolved before the animator is handed to the controller, since the
		/// controller's Initialize needs the resolved Animator.
		/// </summary>
		protected void Awake()
		{
			UpdateComponentsWithID();

			_AnimatorController.Initialize(_Animator);
		}

		#endregion
	}
}
