using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Moves its object from BeginValue to EndValue, in local or world space.
	/// </summary>
	public class TransformTransition : TransitionBase
	{
		private const string TAG = "TransformTransition: ";

		public Vector3 BeginValue { get; set; }
		public Vector3 EndValue { get; set; }
		public bool TransitionLocalPosition { get; set; }

		protected override void ApplyProgress(float progress)
		{
			Vector3 position = Vector3.Lerp(BeginValue, EndValue, progress);

			if (TransitionLocalPosition) {
				transform.localPosition = position;
			}
			else {
				transform.position = position;
			}
		}
	}
}
