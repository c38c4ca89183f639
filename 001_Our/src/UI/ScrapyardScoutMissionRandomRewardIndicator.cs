/*
 * Adds a reveal animation to the reward indicator. Reveal sets IsRevealing and fires the "reveal"
 * trigger through a serialized animator controller. Anim_RevealFinished clears the flag and calls
 * _OnFinishedRevealing. Awake finds the animator by ID and binds it to the controller.
 */
using UnityEngine;
using System;

namespace Our.UI
{
	public class ScrapyardScoutMissionRandomRewardIndicator : ScrapyardScoutMissionRewardIndicator
	{
		#region -------------------Editable Fields----------------------

		// Sets the ComponentID for the required _RevealRewardAnimator.
		[SerializeField]
		[RequiredComponentID(typeof(Animator), isRequired = true)]
		protected string _RevealRewardAnimatorComponentID = "reveal_reward_animator";

		[Serializable]
		class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorTriggerProperty _Reveal = new GUIAnimatorTriggerProperty("reveal");

			/// <summary>
			/// _Reveal is the only property this controller registers.
			/// </summary>
			protected override void RegisterProperties()
			{
				AddProperty(_Reveal);
			}
		}
		// Sets the access to the required component and the name of the trigger when revealing the reward.
		[SerializeField]
		AnimatorController _AnimatorController = new AnimatorController();

		#endregion


		#region -------------------Public interface---------------------

		const string TAG = "ScrapyardScoutMissionRandomRewardIndicator: ";

		public delegate void OnFinishedRevealingDelegate();

		public OnFinishedRevealingDelegate _OnFinishedRevealing;

		public bool IsRevealing
		{ get; private set; }

		public void Reveal()
		{
			IsRevealing = true;

			_AnimatorController._Reveal.SetTrigger();
		}

		public void Anim_RevealFinished()
		{
			// The flag is cleared before the callback, so a listener that checks IsRevealing sees
			// this indicator as finished, as the indicators list's handler does.
			IsRevealing = false;

			if (_OnFinishedRevealing != null)
			{
				_OnFinishedRevealing();
			}
		}

		#endregion


		#region -------------------ScoutMissionRewardIndicator implementation---------------------
				
		Animator _RevealRewardAnimator;

		void UpdateComponentsWithID()
		{
			_RevealRewardAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_RevealRewardAnimatorComponentID);
		}

		#endregion


		#region -------------------MonoBehaviour overrides----------------------

		protected void Awake()
		{
			// The animator must be found before Initialize below receives it.
			UpdateComponentsWithID();

			// Call parent class override!!!
			base.Awake();
			
			_AnimatorController.Initialize(_RevealRewardAnimator);
		}

		/// <summary>
		/// Resetting on enable and disable keeps an interrupted reveal from leaving IsRevealing
		/// stuck at true.
		/// </summary>
		protected void OnEnable()
		{
			IsRevealing = false;
		}

		protected void OnDisable()
		{
			IsRevealing = false;
		}

		#endregion
    }
}
