/*
 * The scale is recomputed from both ends on each ApplyProgress call, so setting EndValue takes
 * effect at the next progress step.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Scales its object from _BeginValue to EndValue.
	/// </summary>
	public class ScaleTransition : TransitionBase
	{
		private const string TAG = "ScaleTransition: ";

		[SerializeField] Vector3 _BeginValue = Vector3.zero;
		[SerializeField] Vector3 _EndValue = Vector3.one;

		public Vector3 EndValue
		{
			set { _EndValue = value; }
		}

		protected override void ApplyProgress(float progress)
		{
			// Vector3.Lerp clamps progress to 0..1; with the default ends, 0.5 gives scale (0.5,
			// 0.5, 0.5).
			transform.localScale = Vector3.Lerp(_BeginValue, _EndValue, progress);
		}
	}
}
