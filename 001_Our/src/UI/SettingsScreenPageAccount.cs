/*
 * Account page of the settings screen: it shows whether the account is connected to Facebook and
 * offers connect, disconnect and link-device buttons. Connecting and disconnecting happen in two
 * steps. The click disables screen input and starts a Facebook login or logout. A one-shot handler
 * on the social controller's event then passes the result to the debug account, whose callback
 * restores input and rebuilds the page. While the page is open it also listens for connection
 * state changes and redraws on each one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class SettingsScreenPageAccount : SettingsScreenPageBase
	{
	    private const string TAG = "SettingsScreenPageAccount: ";
	    private Text _ConnectedStatusText;
        private Button _ConnectButton;
        private Button _DisconnectButton;
        private Button _LinkDeviceButton;

        [SerializeField]
        [RequiredComponentID(typeof(Text), log: true)]
        private string _ConnectedStatusTextComponentID = "connected_status_text";

        [RequiredComponentID(typeof(Button), log: true)]
        [SerializeField]
        private string _ConnectButtonComponentID = "connect_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button), log: true)]
        private string _DisconnectButtonComponentID = "disconnect_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button), log: true)]
        private string _LinkDeviceButtonComponentID = "link_device_button";

        /// <summary>
        /// Status strings that RebuildGUI picks between according to the current connection state.
        /// </summary>
        [SerializeField]
        private LocalisedString _ConnectedStatusString = new LocalisedString("CONNECTED_STATUS");
        [SerializeField]
        private LocalisedString _DisconnectedStatusString = new LocalisedString("DISCONNECTED_STATUS");

        private void UpdateComponentsWithID()
        {
            _ConnectedStatusText = NewComponentsWithID.GetRegisteredComponent<Text>(_ConnectedStatusTextComponentID);
            _ConnectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ConnectButtonComponentID);
            _DisconnectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DisconnectButtonComponentID);
            _LinkDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_LinkDeviceButtonComponentID);
        }

	    /// <summary>
	    /// Hides the base Awake; components are resolved first, then base.Awake finds the owning
	    /// screen, and only then are listeners attached.
	    /// </summary>
	    protected new void Awake()
		{
            UpdateComponentsWithID();
			base.Awake();
            _ConnectButton.onClick.AddListener(OnConnectButtonClicked);
            _DisconnectButton.onClick.AddListener(OnDisconnectButtonClicked);
            _LinkDeviceButton.onClick.AddListener(OnLinkDeviceButtonClicked);
		}

        private void Start()
        {
            // If Facebook is not ready, the connect button stays non-interactive until the
            // controller reports an initialized service.
            if (!SocialController.Get().GetFacebook().IsInitialized()) {
                
                _ConnectButton.interactable = false;
                SocialController.Get().OnServiceInitialized += OnFBInitialized;
                SocialController.Get().GetFacebook().Initialize();
            }
        }

        void OnFBInitialized(SocialServiceType obj)
        {
            // Re-enables for whatever service type is reported, without checking which one
            // initialized.
            _ConnectButton.interactable = true;
        }

        protected override void OnPageOpened()
		{
			base.OnPageOpened();
            // Subscribed only while the page is open; OnPageClosed removes it, so a closed page
            // does not redraw on state changes.
            SettingsDebugAccount.Get()._OnConnectionStateChanged += OnConnectionStateChanged;
            RebuildGUI();
		}

        protected override void OnPageClosed()
        {
            base.OnPageClosed();
            SettingsDebugAccount.Get()._OnConnectionStateChanged -= OnConnectionStateChanged;
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // Back always returns to the main settings page.
            SettingsScreenPageBase.OpenPage<SettingsScreenPageMain>();
        }

        protected void RebuildGUI()
        {
            // Needed on every rebuild-on-open, because OpenPage hides the back button before
            // opening the page.
            SetBackButtonVisible(true);
            var isConnectedToFB = SettingsDebugAccount.Get().IsConnectedToFacebook;

            // Exactly one of connect and disconnect is shown; for example, when connected the
            // status reads the connected string and only disconnect is visible. The link-device
            // button is left unchanged.
            _ConnectedStatusText.text = isConnectedToFB ? _ConnectedStatusString : _DisconnectedStatusString;
            _ConnectButton.gameObject.SetActive(!isConnectedToFB);
            _DisconnectButton.gameObject.SetActive(isConnectedToFB);
        }

        /// <summary>
        /// Input stays disabled until OnConnectActionFinished runs. On the unavailable path nothing
        /// re-enables it. The login handler is subscribed once and removed after a Facebook or Debug login.
        /// </summary>
        private void OnConnectButtonClicked()
        {
            SettingsScreen.SetInputEnabled(false);
            var socialController = SocialController.Get();
            var fb = socialController.GetFacebook();
            socialController.OnServiceLoggedIn -= OnAccountLoggedIn;
            socialController.OnServiceLoggedIn += OnAccountLoggedIn;

            if (socialController.IsFacebookAvailable())
                fb.Login();
			else
				Debug.LogError ("SettingsScreenPageAccount: Facebook is not available yet");
        }

        private void OnAccountLoggedIn(SocialServiceType service)
        {
            // Log-ins from other services are ignored and leave the handler subscribed.
            if (service == SocialServiceType.Facebook || service == SocialServiceType.Debug)
            {
                SocialController.Get().OnServiceLoggedIn -= OnAccountLoggedIn;
                // The debug account completes the connection and reports back through
                // OnConnectActionFinished.
                SettingsDebugAccount.Get().ConnectToFacebook(OnConnectActionFinished);
            }
        }

        /// <summary>
        /// When Facebook is unavailable, no logout happens and input remains disabled. The logout
        /// handler is subscribed once and removed after a Facebook or Debug logout.
        /// </summary>
        private void OnDisconnectButtonClicked()
        {
            SettingsScreen.SetInputEnabled(false);
            var socialController = SocialController.Get();
            var fb = socialController.GetFacebook();
            socialController.OnServiceLoggedOut -= OnServiceLoggedOut;
            socialController.OnServiceLoggedOut += OnServiceLoggedOut;

            if (socialController.IsFacebookAvailable())
            {
                fb.Logout();
            }
        }

        void OnServiceLoggedOut(SocialServiceType obj)
        {
            // Logouts from other services are ignored and leave the handler subscribed.
            if (obj != SocialServiceType.Facebook && obj != SocialServiceType.Debug)
                return;
            SocialController.Get().OnServiceLoggedOut -= OnServiceLoggedOut;
            SettingsDebugAccount.Get().DisconnectFromFacebook(OnConnectActionFinished);
        }

        private void OnConnectActionFinished(bool success)
        {
            // The success flag is not read; in both cases input is restored and the view is
            // rebuilt from the current connection state.
            SettingsScreen.SetInputEnabled(true);
            RebuildGUI();
        }

        private void OnLinkDeviceButtonClicked()
        {
            // Goes through the singleton screen, which closes this page as part of opening the
            // next.
            SettingsScreenPageBase.OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
        }

        private void OnConnectionStateChanged()
        {
            RebuildGUI();
        }
	}
}
