using UnityEngine;

namespace Our.UI {
	/// <summary>
	/// Screen data root. Use this component to disable and delay activate screen contents if previous screen is not closed yet. Attach this to root game object of screen below GUI screen.
	/// </summary>
	public class ScreenDataRoot : MonoBehaviour {
		private const string TAG = "ScreenDataRoot: ";
		private bool _OpenScreenWhenReady = false;
		private bool _Initialized = false;
		private float _OriginalAlphaValue = 1.0f;

		public bool Initialized {
			get {
				return this._Initialized;
			}
		}

		public bool IsWaitingToOpen() {
			return ( !this._Initialized && this._OpenScreenWhenReady );
		}

		/// <summary>
		/// Runs one frame after OpenScreenWhenReady activated this object; restores the saved alpha
		/// and then opens the parent screen.
		/// </summary>
		private void Start() {
			if ( this._OpenScreenWhenReady ) {
				this._OpenScreenWhenReady = false;
				this._Initialized = true;
				this.GetParentScreen().CanvasGroup.alpha = this._OriginalAlphaValue;
				this.GetParentScreen().OpenScreen();
			}
		}

		private void Update() {
			if ( this._OpenScreenWhenReady ) {
				this.Start();
			}
		}

		/// <summary>
		/// We need to call this in case current screen was immediately closed not 'CloseScreenWhenReady'.
		/// This can happen if previous screen was closed exactly same time when we called this function.
		/// Screen activation-deactivation is delayed until some cleanup is performed.
		/// </summary>
		public void SetScreenDataActive( bool active ) {
			// Activate self, this allows calling 'OpenScreenWhenReady'
			this.enabled = true;
			this.gameObject.SetActive( active );
		}

		/// <summary>
		/// Activate GUI screen only when previous screen is already closed. GUI screen is active but not visible.
		/// Opening screen is delayed by single frame.
		/// </summary>
		public void OpenScreenWhenReady() {
			// Next frame either open GUI screen or hide everything
			this.enabled = true;
			this.gameObject.SetActive( true );

			var parentScreen = this.GetParentScreen();

			parentScreen.gameObject.SetActive( true );

			// Sanity check: Do not open same screen twice
			if ( this._Initialized ) {
				return;
			}

			// Alpha is saved and set to zero so the parent is active but invisible until Start
			// reveals it.
			if ( !this._OpenScreenWhenReady ) {
				this._OriginalAlphaValue = parentScreen.CanvasGroup.alpha;
			}
			parentScreen.CanvasGroup.alpha = 0.0f;

			this._OpenScreenWhenReady = true;
		}

		private BaseUnityUIScreen GetParentScreen() {
			// Assumes the direct parent carries a BaseUnityUIScreen; any other parent leaves a
			// null result.
			return this.transform.parent.GetComponent<BaseUnityUIScreen>();
		}

		private void OpenScreen() {
		}
	}
}
