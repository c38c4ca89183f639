/*
 * Runs an externally assigned callback each time the object is enabled, so other code can refresh
 * star animation state on activation; when unassigned, enabling does nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	public class BuildingScreenHeadquartersMissionIndicatorStarIndicator : MonoBehaviour
	{
		const string TAG = "BuildingScreenHeadquartersMissionIndicatorStarIndicator: ";

		public delegate void OnUpdateStarAnimatorDelegate();
		public OnUpdateStarAnimatorDelegate _OnUpdateStarAnimator;

		public void OnEnable()
		{
			if(_OnUpdateStarAnimator != null)
			{
				_OnUpdateStarAnimator();
			}
		}
	}
}
