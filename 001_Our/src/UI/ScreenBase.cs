using System;
using System.Collections;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Base of every screen: its opened/closed state, the events raised on each change and the
	/// hooks a screen overrides. A closed screen's object is inactive.
	/// Order of events: opening, became visible, opened; closing, closed, became invisible.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class ScreenBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "ScreenBase: ";

		#endregion // Constants -> Private

		#region Static Events -> Public

		public static event Action<ScreenBase> _OnAnyScreenOpened;
		public static event Action<ScreenBase> _OnAnyScreenClosed;

		#endregion // Static Events -> Public

		#region Fields -> Public

		public UiOpeningDelegate _OnScreenOpening;
		public UiOpenedDelegate _OnScreenOpened;
		public UiClosingDelegate _OnScreenClosing;
		public UiClosedDelegate _OnScreenClosed;
		public UiBecameVisible _OnScreenBecameVisible;
		public UiBecameInvisible _OnScreenBecameInvisible;

		/// <summary>
		/// Called on the next closing only, then cleared.
		/// </summary>
		public UiClosingDelegate _OnScreenClosingOneShot;

		#endregion // Fields -> Public

		#region Fields -> Private

		UIVisibilityStateMachine _StateMachine = new UIVisibilityStateMachine();

		#endregion // Fields -> Private

		#region Properties -> Public

		public ScreenState CurrentScreenState
		{
			get { return _StateMachine.CurrentState; }
		}

		public bool IsOpenedOrOpening
		{
			get { return _StateMachine.IsOpenedOrOpening; }
		}

		public bool IsVisible
		{
			get { return _StateMachine.IsVisible; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public ScreenId GetScreenId()
		{
			return ScreenId.Default(GetType());
		}

		public virtual void OpenScreen()
		{
			if (!IsOpenedOrOpening) {
				OpenScreenInternal();
			}
		}

		public void CloseScreen()
		{
			if (IsOpenedOrOpening) {
				CloseScreenInternal();
			}
		}

		/// <summary>
		/// Called by ScreenLoader on a freshly spawned (inactive, disabled) screen: activates it so
		/// its components run Awake and, over the next frame, Start.
		/// </summary>
		public void BeginInitialization()
		{
			enabled = true;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Called by ScreenLoader a frame after BeginInitialization: a screen not opened meanwhile
		/// is hidden.
		/// </summary>
		public void EndInitialization()
		{
			_StateMachine.DisableIfClosed();
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected virtual void OpenScreenInternal()
		{
			_StateMachine.OpenUi(true);
		}

		protected virtual void CloseScreenInternal()
		{
			_StateMachine.CloseUi(true);
		}

		protected virtual void OnBeginOpening() { }

		protected virtual void OnOpened() { }

		protected virtual void OnBeginClosing() { }

		protected virtual void OnClosed() { }

		protected virtual void OnBecameVisible() { }

		protected virtual void OnBecameInvisible() { }

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void Awake()
		{
			_StateMachine._OnUiOpening = OnUiOpening;
			_StateMachine._OnUiOpened = OnUiOpened;
			_StateMachine._OnUiClosing = OnUiClosing;
			_StateMachine._OnUiClosed = OnUiClosed;
			_StateMachine._OnUiBecameVisible = OnUiBecameVisible;
			_StateMachine._OnUiBecameInvisible = OnUiBecameInvisible;
			_StateMachine.Initialize(this);

			// A screen stays active through its first frame, so every component's Start runs
			// (screens declare their own Start), then a screen nobody opened is hidden.
			StartCoroutine(DisableIfClosedAfterFirstFrame());
		}

		protected virtual void OnDestroy() { }

		#endregion // Unity Methods

		#region Methods -> Private

		private IEnumerator DisableIfClosedAfterFirstFrame()
		{
			yield return null;

			_StateMachine.DisableIfClosed();
		}

		private void OnUiOpening()
		{
			OnBeginOpening();

			if (_OnScreenOpening != null) {
				_OnScreenOpening();
			}
		}

		private void OnUiBecameVisible()
		{
			OnBecameVisible();

			if (_OnScreenBecameVisible != null) {
				_OnScreenBecameVisible();
			}
		}

		private void OnUiOpened()
		{
			OnOpened();

			if (_OnScreenOpened != null) {
				_OnScreenOpened();
			}

			if (_OnAnyScreenOpened != null) {
				_OnAnyScreenOpened(this);
			}
		}

		private void OnUiClosing()
		{
			OnBeginClosing();

			if (_OnScreenClosing != null) {
				_OnScreenClosing();
			}

			UiClosingDelegate oneShot = _OnScreenClosingOneShot;
			_OnScreenClosingOneShot = null;

			if (oneShot != null) {
				oneShot();
			}
		}

		private void OnUiClosed()
		{
			OnClosed();

			if (_OnScreenClosed != null) {
				_OnScreenClosed();
			}

			if (_OnAnyScreenClosed != null) {
				_OnAnyScreenClosed(this);
			}
		}

		private void OnUiBecameInvisible()
		{
			OnBecameInvisible();

			if (_OnScreenBecameInvisible != null) {
				_OnScreenBecameInvisible();
			}
		}

		#endregion // Methods -> Private
	}
}
