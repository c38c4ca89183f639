/*
 * A pooled countdown label that shows an IRemainingTime's remaining seconds every frame while its
 * GameObject is active. StartTimer activates the object and draws the label at once. TimerFinished
 * fires the animator's finished trigger, or, if the object is inactive, calls
 * Animator_AnimationFinished directly, and that method clears the timer and deactivates the
 * object. StopImmediately skips the animation. The Text and Animator components are registered and
 * looked up by fixed IDs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class TimerIndicatorUI : PrefabRequiredComponentsWithIDSource
	{
		private const string TAG = "TimerIndicatorUI: ";
		
		#region Component Ids
		private const string _RemainingTimeLabelComponentID = "remaining_time_label";
		private const string _AnimatorComponentID = "animator";
		
		#endregion // Component Ids
		
		
		#region Editor Fields
		[Serializable]
		private class AnimatorConfig
		{
			/// <summary>
			/// Computed in Awake from _FinishedTriggerName and not serialized, so each instance
			/// recomputes it and SetTrigger avoids hashing the string on every call.
			/// </summary>
			[NonSerialized]
			public int      _FinishedTriggerNameHash;

			[SerializeField]
			[Tooltip("Triggered when time is finished.")]
			public string   _FinishedTriggerName = "finished";
		}

		[SerializeField]
		private AnimatorConfig _AnimatorConfig = new AnimatorConfig();
		#endregion // Editor Fields
		
		
		#region API
		public bool IsPlaying { get; private set; }

		public void StartTimer(IRemainingTime timer)
		{
			gameObject.SetActive(true);
			_Timer = timer;
			IsPlaying = true;
			
			// Calls Update directly so the label shows the right time in this frame rather than on
			// the next Update.
			Update();
		}
		
		public void TimerFinished()
		{
			IsPlaying = false;
			
			// An inactive object does not run its animator, so the cleanup is called directly.
			// Until Animator_AnimationFinished runs, _Timer stays set and Update keeps refreshing
			// the label even though IsPlaying is already false.
			if (isActiveAndEnabled)
			{
				Animator.SetTrigger(_AnimatorConfig._FinishedTriggerNameHash);
			}
			else
			{
				Animator_AnimationFinished();
			}
		}
		
		public void StopImmediately()
		{
			IsPlaying = false;
			
			_Timer = null;
			
			gameObject.SetActive(false);
		}
		
		public void Animator_AnimationFinished()
		{
			_Timer = null;
			
			gameObject.SetActive(false);
		}
		
		#endregion // API
		
		
		#region PrefabRequiredComponentsWithIDSource Implementation
		protected override void OnRegisterComponentsWithID()
		{
			_ComponentsWithID.RegisterComponent<Text>(_RemainingTimeLabelComponentID);
			_ComponentsWithID.RegisterComponent<Animator>(_AnimatorComponentID);
		}
		#endregion PrefabRequiredComponentsWithIDSource Implementation
		
		
		#region Private
		private Text RemainingTimeLabel
		{
			get
			{
				return _ComponentsWithID.GetRegisteredComponent<Text>(_RemainingTimeLabelComponentID);
			}
		}
		
		private Animator Animator
		{
			get
			{
				return _ComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			}
		}

		private IRemainingTime _Timer;
		#endregion // Private
		
		#region MonoBehaviour
		protected new void Awake()
		{
			base.Awake();
			
			// Uses Animator.StringToHash; this Awake hides the base one with new and calls it
			// first.
			_AnimatorConfig._FinishedTriggerNameHash = Animator.StringToHash(_AnimatorConfig._FinishedTriggerName);
		}
		
		protected void Update()
		{
			// Dereferences _Timer without a check; StartTimer sets it in the same call that
			// activates the object, and only the two methods that deactivate the object clear it.
			RemainingTimeLabel.text = TimeUtils.FormatDynamicTime(_Timer.GetRemainingTimeSecons());
		}
		
		#endregion MonoBehaviour
	}
}
