using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Moves its object in its parent's space along two legs played one after the other: the first
	/// half of the progress plays FirstTransition, the second half SecondTransition.
	/// </summary>
	public class CombinedRectScreenTransition : TransitionBase
	{
		private const string TAG = "CombinedRectScreenTransition: ";

		/// <summary>
		/// One leg: from BeginValue to EndValue, or from/to the current position of a target
		/// transform when one is set.
		/// </summary>
		public class PositionTransition
		{
			public Vector3 BeginValue { get; set; }
			public Vector3 EndValue { get; set; }
			public Transform BeginValueTarget { get; set; }
			public Transform EndValueTarget { get; set; }

			public Vector3 Evaluate(Transform space, float progress)
			{
				Vector3 begin = BeginValueTarget != null ? ToSpace(space, BeginValueTarget) : BeginValue;
				Vector3 end = EndValueTarget != null ? ToSpace(space, EndValueTarget) : EndValue;
				return Vector3.Lerp(begin, end, progress);
			}

			private static Vector3 ToSpace(Transform space, Transform target)
			{
				return space != null ? space.InverseTransformPoint(target.position) : target.position;
			}
		}

		PositionTransition _FirstTransition = new PositionTransition();
		PositionTransition _SecondTransition = new PositionTransition();

		public PositionTransition FirstTransition
		{
			get { return _FirstTransition; }
		}

		public PositionTransition SecondTransition
		{
			get { return _SecondTransition; }
		}

		protected override void ApplyProgress(float progress)
		{
			transform.localPosition = progress < 0.5f
				? _FirstTransition.Evaluate(transform.parent, progress * 2f)
				: _SecondTransition.Evaluate(transform.parent, progress * 2f - 1f);
		}
	}
}
