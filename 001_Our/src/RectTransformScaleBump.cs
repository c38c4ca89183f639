using UnityEngine;
using Our.UI;

namespace Our
{
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformScaleBump : TutorialUITransitionsBase
	{
		private const string TAG = "RectTransformScaleBump: ";
	
		[SerializeField]
		protected Vector3 _OriginalScale;
		
		[SerializeField]
		protected float _ScaleAnimSize = 1.0f;
		
		private void Awake()
		{
			// Captured once in Awake, so scale changes made later by other code are overwritten
			// during the transition.
			_OriginalScale = transform.GetRectTransform().localScale;
		}
		
		protected override void UpdateTransition()
		{
			// _ScaleAnimSize is added on top of the original scale on all three axes; with size 1
			// and a curve value of 0.5 a scale of 1 becomes 1.5.
			float scaleDelta = _MoveFunction.Evaluate(_NormalizedPosition) * _ScaleAnimSize;
			
			transform.GetRectTransform().localScale = _OriginalScale + new Vector3(scaleDelta, scaleDelta, scaleDelta);
		}
	}
}
