/*
 * A connector between two skill levels that drives two animator bools showing whether the current
 * level is below each of the two levels it joins. Initialize stores the two levels, Awake binds
 * the configuration to the registered animator, and UpdateIndicator sets both bools.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class SkillBetweenLevelIndicatorUI : AdditionalRequiredComponentsWithIDSource
	{
		private const string TAG = "SkillBetweenLevelIndicatorUI: ";

		private const string _AnimatorComponentID = "animator";
		
		[Serializable]
		private class AnimatorConfiguration : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _LockedBottomLevel = new GUIAnimatorBoolProperty("locked_bottom_level");
			public GUIAnimatorBoolProperty _LockedTopLevel = new GUIAnimatorBoolProperty("locked_top_level");

			protected override void RegisterProperties()
			{
				AddProperty(_LockedBottomLevel);
				AddProperty(_LockedTopLevel);
			}
		}

		[SerializeField]
		private AnimatorConfiguration _AnimatorConfiguration = new AnimatorConfiguration();

		private int _BottomLevel;
		private int _TopLevel;
		private int _CurrentLevel;

		private Animator Animator { get { return _ComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID); } }

		public void Initialize(int bottomLevel, int topLevel)
		{
			_BottomLevel = bottomLevel;
			_TopLevel = topLevel;
		}

		/// <summary>
		/// Each bool is true when the given level is below the stored bound. For example, with 3
		/// and 5 stored, level 4 sets locked_bottom_level to false and locked_top_level to true. A
		/// level at or above both bounds clears both.
		/// </summary>
		public void UpdateIndicator(int currentLevel)
		{
			_AnimatorConfiguration._LockedBottomLevel.SetValue(currentLevel < _BottomLevel);
			_AnimatorConfiguration._LockedTopLevel.SetValue(currentLevel < _TopLevel);
		}

		protected override void OnRegisterComponentsWithID()
		{
			_ComponentsWithID.RegisterComponent<Animator>(_AnimatorComponentID);
		}

		/// <summary>
		/// Runs the base Awake first, then binds the configuration to the Animator that the
		/// Animator property finds under the registered ID.
		/// </summary>
		new protected void Awake()
		{
			base.Awake();
			_AnimatorConfiguration.Initialize(Animator);
		}
	}
}
