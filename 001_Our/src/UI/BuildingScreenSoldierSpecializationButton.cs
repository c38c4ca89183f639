/*
 * A selectable upgrade button that gives the base button behaviour its own serialized animator
 * configuration, which adds no members.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenSoldierSpecializationButton : BuildingScreenSelectableUpgradeButtonBase
	{
		private const string TAG = "BuildingScreenSoldierSpecializationButton: ";

		[Serializable]
		protected class SoldierAnimatorConfig : AnimatorConfigBase
		{
		}

		[SerializeField]
		private SoldierAnimatorConfig _AnimatorConfig = new SoldierAnimatorConfig();

		protected override AnimatorConfigBase AnimatorConfig { get { return _AnimatorConfig; } }
		
	}
}
