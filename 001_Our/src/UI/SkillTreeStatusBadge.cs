/*
 * Plays one skill-tree badge and its hand-over from the badge it replaces. Initialize shows a
 * first badge at once. With a previous badge, it waits some frames, fades this one in and sets the
 * previous one's destroy flag, whose animation event removes that badge. The fade-in event is
 * reported through _OnFadedIn. If this badge is disabled or destroyed first, the previous badge is
 * destroyed directly so it is not left behind.
 */
namespace Our.UI
{
	using UnityEngine;

	using System;
	using System.Collections;
	using System.Collections.Generic;


	public class SkillTreeStatusBadge : MonoBehaviour
	{
		private const string TAG = "SkillTreeStatusBadge: ";

		/// <summary>
		/// Invoked with this badge when the fade-in animation finishes;
		/// SkillTreeStatusBadgeController listens to it for the transition badge.
		/// </summary>
		public Action<SkillTreeStatusBadge> _OnFadedIn;

		private SkillTreeStatusBadge _PreviousBadge = null;

		[SerializeField]
		private UIComponents _UIComponents = new UIComponents();
		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();
		/// <summary>
		/// Frames PrepareCoroutine waits before the hand-over; with 5 it continues five frames
		/// after Initialize.
		/// </summary>
		[SerializeField]
		private int _InitializeFrameDelay = 5;


		public void Initialize(SkillTreeStatusBadge previousBadge)
		{
			_PreviousBadge = previousBadge;

			if (_PreviousBadge == null)
			{
				_AnimatorController._DisplayImmediately.SetValue(true);
				_AnimatorController._Display.SetValue(true);
			}
			else
			{
				StartCoroutine(PrepareCoroutine());
			}
		}

		// Animator Events
		public void Animator_Destroy()
		{
			UnityUtils.Destroy(gameObject);
		}
		public void Animator_FinishedFadeIn()
		{
			if (_OnFadedIn != null)
			{
				_OnFadedIn(this);
			}
		}

		protected void Awake()
		{
			// Awake runs on instantiation, before a caller can reach Initialize, so the animator
			// properties are bound by the time Initialize sets them.
			_AnimatorController.Initialize(_UIComponents._Animator);
		}

		protected void OnDestroy()
		{
			DestroyPreviousBadge();
		}

		protected void OnDisable()
		{
			DestroyPreviousBadge();
		}


		private void DestroyPreviousBadge()
		{
			if (_PreviousBadge != null)
			{
				UnityUtils.Destroy(_PreviousBadge.gameObject);
			}
			_PreviousBadge = null;
		}

		private IEnumerator PrepareCoroutine()
		{
			for (int i = 0; i < _InitializeFrameDelay; ++i)
			{
				yield return null;
			}

			// The check covers a previous badge that was destroyed during the wait.
			if (_PreviousBadge != null)
			{	
				_AnimatorController._Display.SetValue(true);
				_PreviousBadge._AnimatorController._Destroy.SetValue(true);
			}
		}


		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _Display = new GUIAnimatorBoolProperty("display");
			public GUIAnimatorBoolProperty _DisplayImmediately = new GUIAnimatorBoolProperty("display_immediately");
			public GUIAnimatorBoolProperty _Destroy = new GUIAnimatorBoolProperty("destroy");


			protected override void RegisterProperties()
			{
				AddProperty(_Display);
				AddProperty(_DisplayImmediately);
				AddProperty(_Destroy);
			}
		}

		[Serializable]
		private struct UIComponents
		{
			public Animator _Animator;
		}
	}
}
