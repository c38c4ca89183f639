/*
 * Forwards two animation events to the LevelUpRewardScreen found at Awake on this GameObject or a
 * parent, so an animator on a child object can reach the screen.
 */
namespace Our.UI
{
	using UnityEngine;



	public class LevelUpRewardScreenAnimatorProxy : MonoBehaviour
	{
		private const string TAG = "LevelUpRewardScreenAnimatorProxy: ";

		// Internal
		private LevelUpRewardScreen _LevelUpRewardScreen;

		// Protected Methods
		protected void Awake()
		{
			_LevelUpRewardScreen = this.gameObject.GetComponentInParent<LevelUpRewardScreen>();
		}

		// Animator Events
		public void Animator_BeginExplodeAnimation()
		{
			_LevelUpRewardScreen.Animator_BeginExplodeAnimation();
		}

		public void Animator_OpenTechTree() 
		{
			_LevelUpRewardScreen.Animator_OpenTechTree();
		}
	}
}
