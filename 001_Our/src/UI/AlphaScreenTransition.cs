using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Fades its CanvasGroup in (forward) or out (reverse), starting from the current alpha.
	/// </summary>
	public class AlphaScreenTransition : TransitionBase
	{
		private const string TAG = "AlphaScreenTransition: ";

		CanvasGroup _CanvasGroup = null;

		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_CanvasGroup == null) {
					_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
				}
				return _CanvasGroup;
			}
		}

		protected override bool PlaysOnEnable
		{
			get { return false; }
		}

		protected override void ApplyProgress(float progress)
		{
			CanvasGroup.alpha = progress;
		}

		protected void Awake()
		{
			Progress = CanvasGroup.alpha;
		}
	}
}
