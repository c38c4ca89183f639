using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Scroll view that pages: its content moves so that the focused rect comes to the middle of
	/// the view.
	/// </summary>
	public class PagingScrollRect : ScrollRect
	{
		#region Constants -> Private

		private const string TAG = "PagingScrollRect: ";

		#endregion // Constants -> Private

		#region Delegates

		public delegate void OnFocusedRectChangedDelegate(RectTransform focusedRect);

		#endregion // Delegates

		#region Fields -> Serialized

		/// <summary>
		/// Part of the remaining way the content moves per second.
		/// </summary>
		[SerializeField] float _MoveAnimationSpeed = 10f;

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public OnFocusedRectChangedDelegate _OnFocusedRectChanged;

		#endregion // Fields -> Public

		#region Properties -> Public

		public RectTransform CurrentlyFocusedRect { get; private set; }

		#endregion // Properties -> Public

		#region Methods -> Public

		public void SetFocusedRect(RectTransform focusedRect)
		{
			if (CurrentlyFocusedRect != focusedRect) {
				CurrentlyFocusedRect = focusedRect;

				if (_OnFocusedRectChanged != null) {
					_OnFocusedRectChanged(focusedRect);
				}
			}
		}

		/// <summary>
		/// Puts the content where the move animation ends.
		/// </summary>
		public void FastForwardMoveAnimation()
		{
			if (CanMove()) {
				content.localPosition = FocusedContentPosition();
			}
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected void LateUpdate()
		{
			if (CanMove()) {
				content.localPosition = Vector3.Lerp(content.localPosition, FocusedContentPosition(), Mathf.Clamp01(_MoveAnimationSpeed * Time.unscaledDeltaTime));
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private bool CanMove()
		{
			return content != null && content.parent != null && CurrentlyFocusedRect != null;
		}

		/// <summary>
		/// Content position at which the focused rect sits at the view's origin, along the
		/// scrolled axes only.
		/// </summary>
		private Vector3 FocusedContentPosition()
		{
			Vector3 offset = content.parent.InverseTransformPoint(CurrentlyFocusedRect.position);
			Vector3 position = content.localPosition;

			if (horizontal) {
				position.x -= offset.x;
			}
			if (vertical) {
				position.y -= offset.y;
			}

			return position;
		}

		#endregion // Methods -> Private
	}
}
