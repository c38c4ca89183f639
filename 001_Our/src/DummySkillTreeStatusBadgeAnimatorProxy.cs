/*
 * Gives animation events named Animator_Destroy and Animator_FinishedFadeIn a receiver that does
 * nothing.
 */
namespace Our
{
	using UnityEngine;



	public class DummySkillTreeStatusBadgeAnimatorProxy : MonoBehaviour
	{
		private const string TAG = "DummySkillTreeStatusBadgeAnimatorProxy: ";


		// Animator Events
		public void Animator_Destroy()
		{

		}
		public void Animator_FinishedFadeIn()
		{

		}
	}
}
