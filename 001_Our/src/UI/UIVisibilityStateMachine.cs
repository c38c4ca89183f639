using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Opened/closed state of a piece of UI (a screen or a popup) and the visibility of its object:
	/// the object is activated when the UI starts opening and deactivated once it has closed.
	/// Transition clips are not played here, so opening and closing finish within the call;
	/// canAnimateTransition is accepted for the callers that tell an animated close from an
	/// immediate one.
	/// </summary>
	public class UIVisibilityStateMachine
	{
		#region Constants -> Private

		private const string TAG = "UIVisibilityStateMachine: ";

		#endregion // Constants -> Private

		#region Fields -> Public

		public UiOpeningDelegate _OnUiOpening;
		public UiOpenedDelegate _OnUiOpened;
		public UiClosingDelegate _OnUiClosing;
		public UiClosedDelegate _OnUiClosed;
		public UiBecameVisible _OnUiBecameVisible;
		public UiBecameInvisible _OnUiBecameInvisible;

		#endregion // Fields -> Public

		#region Fields -> Private

		MonoBehaviour _Owner = null;

		#endregion // Fields -> Private

		#region Properties -> Public

		public ScreenState CurrentState { get; private set; }

		public bool IsOpenedOrOpening
		{
			get { return CurrentState == ScreenState.Opening || CurrentState == ScreenState.Opened; }
		}

		public bool IsVisible
		{
			get { return CurrentState != ScreenState.Closed; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		/// <summary>
		/// The UI starts closed; its object is hidden by DisableIfClosed, called once its own
		/// setup is done.
		/// </summary>
		public void Initialize(MonoBehaviour owner)
		{
			_Owner = owner;
			CurrentState = ScreenState.Closed;
		}

		public void OpenUi(bool canAnimateTransition)
		{
			if (IsOpenedOrOpening) {
				return;
			}

			// A UI reopened while closing is still visible, so it does not become visible again.
			bool wasVisible = IsVisible;
			CurrentState = ScreenState.Opening;
			_Owner.gameObject.SetActive(true);

			if (_OnUiOpening != null) {
				_OnUiOpening();
			}

			if (!wasVisible && _OnUiBecameVisible != null) {
				_OnUiBecameVisible();
			}

			// A handler may have closed the UI meanwhile.
			if (CurrentState == ScreenState.Opening) {
				CurrentState = ScreenState.Opened;

				if (_OnUiOpened != null) {
					_OnUiOpened();
				}
			}
		}

		public void CloseUi(bool canAnimateTransition)
		{
			if (!IsOpenedOrOpening) {
				return;
			}

			CurrentState = ScreenState.Closing;

			if (_OnUiClosing != null) {
				_OnUiClosing();
			}

			// A handler may have opened the UI again meanwhile.
			if (CurrentState != ScreenState.Closing) {
				return;
			}

			CurrentState = ScreenState.Closed;

			if (_OnUiClosed != null) {
				_OnUiClosed();
			}

			if (CurrentState == ScreenState.Closed) {
				if (_OnUiBecameInvisible != null) {
					_OnUiBecameInvisible();
				}

				DisableIfClosed();
			}
		}

		/// <summary>
		/// Hides the object of a closed UI.
		/// </summary>
		public void DisableIfClosed()
		{
			if (CurrentState == ScreenState.Closed && _Owner != null) {
				_Owner.gameObject.SetActive(false);
			}
		}

		#endregion // Methods -> Public
	}
}
