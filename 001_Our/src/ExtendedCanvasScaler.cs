/*
 * Lets a CanvasScaler shrink its canvas on small screens but never enlarge it past the reference
 * resolution, when set to match width or height with _AllowOnlyDownscale on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	public class ExtendedCanvasScaler : CanvasScaler
	{
		private const string TAG = "ExtendedCanvasScaler: ";

		#region Exposed properties
		[SerializeField]
		public bool _AllowOnlyDownscale;
		#endregion


		protected override void HandleScaleWithScreenSize()
		{
			if (screenMatchMode == ScreenMatchMode.MatchWidthOrHeight && _AllowOnlyDownscale)
			{
				Vector2 screenSize = new Vector2(Screen.width, Screen.height);
				
				// The match weight is ignored here: the smaller axis ratio wins, capped at 1. For
				// a 1920x1080 reference, a 960x1080 screen gives min(0.5, 1, 1) = 0.5, while a
				// 3840x2160 screen gives 1.
				float scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y, 1.0f);
				
				SetScaleFactor(scaleFactor);
				SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
				
				return;
			}
			else
			{
				base.HandleScaleWithScreenSize();
			}
		}
	}
}
