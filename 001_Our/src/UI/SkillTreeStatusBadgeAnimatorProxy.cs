/*
 * Forwards the destroy and fade-in animation events from a child animator to the
 * SkillTreeStatusBadge found at Awake on this GameObject or a parent.
 */
namespace Our.UI
{
	using UnityEngine;



	public class SkillTreeStatusBadgeAnimatorProxy : MonoBehaviour
	{
		private const string TAG = "SkillTreeStatusBadgeAnimatorProxy: ";

		private SkillTreeStatusBadge _Parent;


		// Animator Events
		public void Animator_Destroy()
		{
			_Parent.Animator_Destroy();
		}
		public void Animator_FinishedFadeIn()
		{
			_Parent.Animator_FinishedFadeIn();
		}

		protected void Awake()
		{
			_Parent = gameObject.GetComponentInParent<SkillTreeStatusBadge>();
		}
	}
}
