namespace Our.UI {
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Serialization;

    /// <summary>
    /// CurrencyValuesGUI is required here because RebuildGUI passes it the message's missing
    /// currency on every open.
    /// </summary>
    [RequireComponent(typeof(CurrencyValuesGUI))]
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GamePurchaseMessageBoxScreen : BaseUnityUIScreen {
        private const string TAG = "GamePurchaseMessageBoxScreen: ";

        public delegate void OnClosedDelegate();
        public delegate void OnPurchaseButtonClickedDelegate();

        public enum MessageType {
            MissingSoftCurrency,
            PurchaseForHardCurrency,
            OfferShop,
            GeneralMessage,
            GeneralMessageWithCurrency
        }

        /// <summary>
        /// Message contents passed to DisplayMessage; a null _PurchaseButtonLabel hides the
        /// purchase button, and either callback may be null.
        /// </summary>
        public class MessageConfig {
            public string _Header;
            public string _Message;
            public Sprite _Icon;
            public string _PurchaseButtonLabel;
            public MessageType _Type;
            public CurrencyValues _MissingCurrency;
            public OnPurchaseButtonClickedDelegate _OnPurchaseButtonClicked;
            public OnClosedDelegate _OnClosedDelegate;
        }

        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase {
            public GUIAnimatorBoolProperty _IsMissingSoftCurrency = new GUIAnimatorBoolProperty("is_missing_soft_currency");
            public GUIAnimatorBoolProperty _IsPurchaseForHardCurrency = new GUIAnimatorBoolProperty("is_purchase_for_hard_currency");
            public GUIAnimatorBoolProperty _IsShopOffer = new GUIAnimatorBoolProperty("is_shop_offer");
            public GUIAnimatorBoolProperty _IsGeneralMessage = new GUIAnimatorBoolProperty("is_general_message");
            public GUIAnimatorBoolProperty _IsGeneralMessageWithCurrency = new GUIAnimatorBoolProperty("is_general_message_with_currency");

            protected override void RegisterProperties() {
                AddProperty(_IsMissingSoftCurrency);
                AddProperty(_IsPurchaseForHardCurrency);
                AddProperty(_IsShopOffer);
                AddProperty(_IsGeneralMessage);
                AddProperty(_IsGeneralMessageWithCurrency);
            }
        }

        #region Components with ID

        /// <summary>
        /// Animator that animates the box.
        /// </summary>
        Animator _Animator;

        /// <summary>
        /// Label displaying the header of the message.
        /// </summary>
        Text _HeaderLabel;

        /// <summary>
        /// Label displaying information about what is needed to buy this item.
        /// </summary>
        Text _MessageLabel;

        /// <summary>
        /// Icon of item.
        /// </summary>
        Image _ItemIcon;

        /// <summary>
        /// Button pressed when purchasing.
        /// </summary>
        Button _PurchaseButton;

        /// <summary>
        /// Label for purchase button.
        /// </summary>
        Text _PurchaseButtonLabel;

        /// <summary>
        /// Buttons that will close the box.
        /// </summary>
        List<Button> _CloseButtons;

        /// <summary>
        /// <see cref="NewRequiredComponentsWithID"/>
        /// </summary>
        NewRequiredComponentsWithID _NewComponentsWithID;

        #endregion

        #region Inspector values

        [SerializeField, RequiredComponentIDAttribute(typeof(Animator), true)]
        private string _AnimatorComponentID = "animator";

        [SerializeField, RequiredComponentIDAttribute(typeof(Text), true)]
        private string _HeaderLabelComponentID = "header_label";

        [SerializeField, RequiredComponentIDAttribute(typeof(Text), true)]
        private string _MessageLabelComponentID = "message_label";

        [SerializeField, RequiredComponentIDAttribute(typeof(Image), true)]
        private string _ItemIconComponentID = "item_icon";

        [SerializeField, RequiredComponentIDAttribute(typeof(Button), true)]
        private string _PurchaseButtonComponentID = "purchase_button";

        [SerializeField, RequiredComponentIDAttribute(typeof(Text), true)]
        private string _PurchaseButtonLabelComponentID = "purchase_button_label";

        [SerializeField, RequiredComponentIDAttribute(typeof(Button), true)]
        private string _CloseButtonComponentID = "close_button";

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        #endregion

        #region Singelton

        /// <summary>
        /// Singelton instance.
        /// </summary>
        static GamePurchaseMessageBoxScreen _Instance;

        #region Getter

        public static GamePurchaseMessageBoxScreen Get() {
            return _Instance;
        }

        #endregion

        #endregion

        #region Private and protected variables

        protected NewRequiredComponentsWithID NewComponentsWithID {
            get {
                if (_NewComponentsWithID == null) {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        /// <summary>
        /// Cached.
        /// </summary>
        CurrencyValuesGUI _CurrencyGUI;

        /// <summary>
        /// The message that is currently displayed/being animated.
        /// </summary>
        MessageConfig _CurrentMessage;

        /// <summary>
        /// The message that will be opened after the current message is closed.
        /// </summary>
        MessageConfig _NextMessage;

        /// <summary>
        /// Updates the components with ID reference.
        /// </summary>
        protected void UpdateComponentsWithID() {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _HeaderLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderLabelComponentID);
            _MessageLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MessageLabelComponentID);
            _ItemIcon = NewComponentsWithID.GetRegisteredComponent<Image>(_ItemIconComponentID);
            _PurchaseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseButtonComponentID);
            _PurchaseButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_PurchaseButtonLabelComponentID);
            _CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Displays a message on the scene's message box.
        /// </summary>
        public static void DisplayMessageAsync(MessageConfig messageConfig) {
            Get().DisplayMessage(messageConfig);
        }

        /// <summary>
        /// Displays a message.
        /// </summary>
        /// <param name="messageConfig">Encapsulates strings and sprite for displaying a message.</param>
        public void DisplayMessage(MessageConfig messageConfig) {
            // Only one message is accepted at a time; a call while one is open or queued is logged
            // and dropped, not queued.
            if (IsOpenedOrOpening || _NextMessage != null) {
                Debug.LogError(StringExtensions.Format_("{0}Cannot open game message; one is already opened!", TAG));
                return;
            }

            if (messageConfig == null) {
                return;
            }

            _NextMessage = messageConfig;

            // Open the message if the box is currently closed
            if (CurrentScreenState == ScreenState.Closed) {
                OpenNextMessage();
            }
        }

        #endregion

        #region private and proctected functions

        protected override void OnBeginClosing() {
            base.OnBeginClosing();

            // Handles closes started elsewhere, for example by screen navigation, so the close
            // callback still fires; the null check inside keeps it from firing twice.
            CloseAndSendCloseDelegate();
        }

        protected override void OnClosed() {
            base.OnClosed();

            // A second safety call; once the current message is cleared it does nothing.
            CloseAndSendCloseDelegate();

            // Since the queue is not empty, we need to open the next message
            if (_NextMessage != null) {
                OpenNextMessage();
            }
        }

        protected override void Awake() {
            // Singelton handling
            if (_Instance == null) {
                _Instance = this;
            } else {
                Debug.LogError(StringExtensions.Format_("{0}Instance already exists on GameObject: {1}", TAG, gameObject.name));
                // A duplicate instance returns before base.Awake and listener setup, so it stays
                // uninitialised.
                return;
            }

            // Components with ID
            UpdateComponentsWithID();

            _CurrencyGUI = gameObject.GetOrAddComponent<CurrencyValuesGUI>();

            // Runs after the ID components are resolved, so references exist before the base
            // screen setup.
            base.Awake();


            _AnimatorController.Initialize(_Animator);

            _PurchaseButton.onClick.AddListener(OnPurchaseButtonClicked);

            // Adding events to close buttons
            _CloseButtons.ForEach(b => {
                b.onClick.AddListener(OnCloseButtonClicked);
            });
        }

        /// <summary>
        /// Rebuilds the GUI.
        /// </summary>
        private void RebuildGUI() {
            // Exactly one animator bool is true, matching the message type, so the animator picks
            // a single layout.
            _AnimatorController._IsMissingSoftCurrency.SetValue(_CurrentMessage._Type == MessageType.MissingSoftCurrency);
            _AnimatorController._IsPurchaseForHardCurrency.SetValue(_CurrentMessage._Type == MessageType.PurchaseForHardCurrency);
            _AnimatorController._IsShopOffer.SetValue(_CurrentMessage._Type == MessageType.OfferShop);
            _AnimatorController._IsGeneralMessage.SetValue(_CurrentMessage._Type == MessageType.GeneralMessage);
            _AnimatorController._IsGeneralMessageWithCurrency.SetValue(_CurrentMessage._Type == MessageType.GeneralMessageWithCurrency);
            _AnimatorController.FinishUpdate();

            _CurrencyGUI.SetData(_CurrentMessage._MissingCurrency);

            // Update the labels and the item icon
            _HeaderLabel.text = _CurrentMessage._Header;
            _MessageLabel.text = _CurrentMessage._Message;
            _ItemIcon.sprite = _CurrentMessage._Icon;

            // A null label hides the button; an empty string still shows it with no text.
            bool isPurchaseButtonVisible = (_CurrentMessage._PurchaseButtonLabel != null);
            _PurchaseButton.gameObject.SetActive(isPurchaseButtonVisible);
            if (isPurchaseButtonVisible) {
                _PurchaseButtonLabel.text = _CurrentMessage._PurchaseButtonLabel;
            }
        }

        /// <summary>
        /// Immediately starts the process of opening the next message.
        /// </summary>
        private void OpenNextMessage() {
            // The message moves out of the queue before OpenScreen so opening callbacks see a free
            // slot and an open message.
            _CurrentMessage = _NextMessage;
            _NextMessage = null;

            OpenScreen();
            RebuildGUI();
        }

        /// <summary>
        /// Listener for when the player clicks the purchase button.
        /// </summary>
        private void OnPurchaseButtonClicked() {
            CloseAndSendPurchaseDelegate();
        }

        /// <summary>
        /// Called when one of the close buttons is clicked.
        /// </summary>
        private void OnCloseButtonClicked() {
            CloseAndSendCloseDelegate();
        }

        /// <summary>
        /// Closes this screen and sends the <see cref="OnClosedDelegate"/> delegate from the currently displayed message.
        /// </summary>
        private void CloseAndSendCloseDelegate() {
            // Get delegate
            if (_CurrentMessage != null) {
                OnClosedDelegate onClosedDelegate = _CurrentMessage._OnClosedDelegate;

                // Cleared before CloseScreen, because CloseScreen leads to OnBeginClosing, which
                // calls this again; the null check then stops a second callback.
                _CurrentMessage = null;

                if (IsOpenedOrOpening) {
                    CloseScreen();
                }

                // The callback runs after the close starts, so it can call DisplayMessage again;
                // that message is queued while the box is closing.
                if (onClosedDelegate != null) {
                    onClosedDelegate();
                }
            }
        }

        /// <summary>
        /// Closes the window and calls the purchase delegate.
        /// </summary>
        void CloseAndSendPurchaseDelegate() {
            if (_CurrentMessage != null) {
                OnPurchaseButtonClickedDelegate onPurchaseButtonClicked = _CurrentMessage._OnPurchaseButtonClicked;

                // Cleared first so the closing callbacks triggered by CloseScreen do not also fire
                // the close delegate; a purchase reports only the purchase callback.
                _CurrentMessage = null;

                if (IsOpenedOrOpening) {
                    CloseScreen();
                }

                if (onPurchaseButtonClicked != null) {
                    onPurchaseButtonClicked();
                }
            }
        }

        #endregion
    }
}
