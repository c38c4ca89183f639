/*
 * A rate-the-game popup screen that keeps only the window for the running platform and passes each
 * of its three choices to public delegates before closing. Awake hides the Android window on
 * iPhone and the iOS window on every other platform, and skips a window it can't find. Start binds
 * the Android and iOS variant of each button to the same internal handler, so callers subscribe
 * once per choice whatever the platform. Each handler invokes its delegate, if one is set, and
 * then closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {
	/// <summary>
	/// Make a decision when to open A/B test pop-up for rating the game.
	/// </summary>
	[RequireComponent(  typeof(NewRequiredComponentsWithID) )]
	public class RateUsPopupScreen : BaseUnityUIScreen {
		private const string TAG = "RateUsPopupScreen: ";
		/// <summary>
		/// Public delegate fields; if one is left null, its button only closes the screen.
		/// </summary>
		public OnRateNowButtonClickedDelegate OnRateNowButtonClicked;
		public OnRateLaterButtonClickedDelegate OnRateLaterButtonClicked;
		public OnRateNeverButtonClickedDelegate OnRateNeverButtonClicked;

		public delegate void OnRateNowButtonClickedDelegate();
		public delegate void OnRateLaterButtonClickedDelegate();
		public delegate void OnRateNeverButtonClickedDelegate();

		[RequiredComponentID(  typeof( Button ))]
		[SerializeField]
		protected string _RateNowButtonAndroid = @"RateNowAndroid";
		[RequiredComponentID(  typeof( Button ) )]
		[SerializeField]
		protected string _RateLaterButtonAndroid= @"RateLaterAndroid";
		[SerializeField]
		[RequiredComponentID(  typeof( Button ) )]
		protected string _NoThanksButtonAndroid = @"NoThanksAndroid";
		[RequiredComponentID(  typeof( Button ) )]
		[SerializeField]
		protected string _RateNowButtonIOS = @"RateNowIOS";
		[SerializeField]
		[RequiredComponentID(  typeof( Button ) )]
		protected string _RateLaterButtonIOS = @"RateLaterIOS";
		[RequiredComponentID(  typeof( Button ) )]
		[SerializeField]
		protected string _NoThanksButtonIOS = @"NoThanksIOS";

		/// <summary>
		/// Static access to this screen through a RuntimeScreenReference created with DefaultId.
		/// </summary>
		public static RuntimeScreenReference<RateUsPopupScreen> Get() {
			return RuntimeScreenReference<RateUsPopupScreen>.DefaultId();
		}

		protected override void Awake() {
			base.Awake();

			// Any platform other than IPhonePlayer, the editor included, takes the Android branch
			// and loses the iOS window.
			if ( Application.platform == RuntimePlatform.IPhonePlayer ) {
				// We don't want to open Android review window
				var platformWindow = gameObject.FindGameObject( "android_window" );
				if ( platformWindow != null ) {
					platformWindow.SetActive( false );
				}
			} else {
				// We don't want to open iOS review window
				var platformWindow = gameObject.FindGameObject( "ios_window" );
				if ( platformWindow != null ) {
					platformWindow.SetActive( false );
				}
			}
		}

		private void Start() {
			// Add callbacks
			this.BindButton( this._RateNowButtonAndroid, this.OnRateNowButtonClickedInternal );
			this.BindButton( this._RateNowButtonIOS, this.OnRateNowButtonClickedInternal );

			this.BindButton( this._RateLaterButtonAndroid, this.OnRateLaterButtonClickedInternal );
			this.BindButton( this._RateLaterButtonIOS, this.OnRateLaterButtonClickedInternal );

			this.BindButton( this._NoThanksButtonAndroid, this.OnRateNeverButtonClickedInternal );
			this.BindButton( this._NoThanksButtonIOS, this.OnRateNeverButtonClickedInternal );
		}

		private void OnRateNowButtonClickedInternal() {
			if ( this.OnRateNowButtonClicked != null ) {
				this.OnRateNowButtonClicked.Invoke();
			}

			// The screen closes after the delegate returns, so subscribers run while the popup is
			// still open.
			this.CloseScreen();
		}

		private void OnRateLaterButtonClickedInternal() {
			if ( this.OnRateLaterButtonClicked != null ) {
				this.OnRateLaterButtonClicked.Invoke();
			}

			this.CloseScreen();
		}

		private void OnRateNeverButtonClickedInternal() {
			if ( this.OnRateNeverButtonClicked != null ) {
				this.OnRateNeverButtonClicked.Invoke();
			}

			this.CloseScreen();
		}
	}
}
