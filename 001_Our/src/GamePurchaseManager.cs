using System;
using Our.UI;
using UnityEngine;

namespace Our {

    /// <summary>
    /// This manager handles all purchases of buildings and monsters.
    /// It uses GamePurchaseMessageBoxScreen to display informations about a purchase.
    /// Calling PurchaseForSoftCurrency() or PurchaseForHardCurrency() starts the whole process.
    ///
    /// - If Soft Currency is not enough UI will be updated
    /// - If HardCurrency is needed to buy missing
    ///   Soft Currency UI will be updated
    /// - Check for Hard Currency
    /// </summary>
    public class GamePurchaseManager : MonoBehaviour {
        /** Log tag. **/
        private const string TAG = "GamePurchaseManager: ";

        [SerializeField]
        private LocalisedString _MissingSoftCurrencyHeader = new LocalisedString("GAME_PURCHASE_MSG_BOX_WARNING");
        [SerializeField]
        private LocalisedString _MissingSoftCurrencyMessage = new LocalisedString("GAME_PURCHASE_MSG_BOX_PURCHASE_SC_FOR_HC");
        [SerializeField]
        private LocalisedString _MissingHardCurrencyHeader = new LocalisedString("GAME_PURCHASE_MSG_BOX_WARNING");
        [SerializeField]
        private LocalisedString _MissingHardCurrencyMessage = new LocalisedString("GAME_PURCHASE_MSG_BOX_OFFER_HC_SHOP_DESCRIPTION");
        [SerializeField]
        private LocalisedString _MissingHardCurrencyButton = new LocalisedString("GAME_PURCHASE_MSG_BOX_OFFER_HC_SHOP_BUTTON");

        /** Singleton instance. **/
        private static GamePurchaseManager _Instance;

        /** Current purchase configuration. **/
        private GamePurchaseManager.SoftCurrencyPurchase _CurrentSCPurchaseConfig;
        private GamePurchaseManager.HardCurrencyPurchase _CurrentHCPurchaseConfig;
        private GamePurchaseManager.GeneralMessageConfiguration _CurrentGeneralMessageConfig;

        /** Callback to buy Building/Monster. **/
        private GamePurchaseManager.ExecutePurchaseDelegate _CurrentExecutePurchaseCallback;

        public bool IsPurchaseRunning {
            get {
                // Non-null callback marks a purchase or message as running. Every flow (soft,
                // hard, general message) sets it before showing a box, and Clear() resets it, so a
                // flow that never reaches Clear() blocks every later request.
                return (_CurrentExecutePurchaseCallback != null);
            }
        }

        #region Properties

        /// <summary>
        /// Player data handler.
        /// </summary>
        private PlayerDataHandler PlayerDataHandler {
            get {
                return GameData.Get().PlayerDataHandler;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Get manager instance.
        /// </summary>
        /// <returns>GamePurchaseManager instance</returns>
        public static GamePurchaseManager Get() {
            return GamePurchaseManager._Instance;
        }

        /// <summary>
        /// Start purchase sequence, display info about the purchase and confirm calling
        /// a callback.
        /// </summary>
        /// <param name="purchaseConfiguration">Purchase configuration</param>
        /// <param name="costConfiguration">Purchase cost configuration</param>
        /// <param name="executePurchaseCallback">Execute purchase callback</param>
        public void PurchaseForSoftCurrency(GamePurchaseManager.PurchaseForSoftCurrencyConfiguration purchaseConfiguration, BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration costConfiguration, GamePurchaseManager.ExecutePurchaseDelegate executePurchaseCallback) {
            // Do not proceed if another purchase is running
            if (IsPurchaseRunning) {
                Debug.LogError("GamePurchaseManager: Cannot start new purchase while another is already in progress!");
                return;
            }

            if (purchaseConfiguration == null || executePurchaseCallback == null) {
                Debug.LogError("GamePurchaseManager: Cannot start purchase with empty data!");
                return;
            }

            // Costs above the player's soft currency capacity are rejected up front. Buying the
            // missing amount with hard currency could never fit, so no flow starts and no state is
            // stored.
            if (costConfiguration._SoftCurrencyCost.IsLessOrEqual(GameData.Get().PlayerDataHandler.MaxSoftCurrency)) {
                _CurrentSCPurchaseConfig = new GamePurchaseManager.SoftCurrencyPurchase(purchaseConfiguration, costConfiguration);
                _CurrentExecutePurchaseCallback = executePurchaseCallback;
                StartSoftCurrencyPurchase();
            } else {
                MessageBoxScreen.ShowMessage(Localisation.Get().GetString("CANNOT_MAKE_PURCHASE_LOW_CAPACITY"), MessageBoxScreen.MessageIconType.Warning);
            }
        }

        public void PurchaseForHardCurrency(GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchaseConfiguration, BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration costConfiguration, GamePurchaseManager.ExecutePurchaseDelegate executePurchaseCallback) {
            // Do not proceed if another purchase is running
            if (IsPurchaseRunning) {
                Debug.LogError("GamePurchaseManager: Cannot start new purchase while another is already in progress!");
                return;
            }

            if (purchaseConfiguration == null || executePurchaseCallback == null) {
                Debug.LogError("GamePurchaseManager: Cannot start purchase with empty data!");
                return;
            }

            _CurrentHCPurchaseConfig = new GamePurchaseManager.HardCurrencyPurchase(purchaseConfiguration, costConfiguration);
            _CurrentExecutePurchaseCallback = executePurchaseCallback;
            StartHardCurrencyPurchase();
        }

        /// <summary>
        /// Buy for hard currency with no confirmation box; the callback gets true once it is paid.
        /// </summary>
        public void PurchaseForHardCurrency(int hardCurrencyCost, Action<bool> onPurchaseFinished) {
            new HardCurrencyPurchaseHandler(ScriptableObject.CreateInstance<HardCurrencyPurchaseConfiguration>(), new HardCurrencyPurchaseCost(hardCurrencyCost), null, new OnPurchaseFinishedDelegate(onPurchaseFinished)).StartPurchase();
        }

        /// <summary>
        /// Message box of missing soft currency with its header and message; the caller fills in the rest.
        /// </summary>
        public GamePurchaseMessageBoxScreen.MessageConfig CreateMissingSoftCurrencyMessageConfig() {
            GamePurchaseMessageBoxScreen.MessageConfig messageConfig = new GamePurchaseMessageBoxScreen.MessageConfig();
            messageConfig._Header = (string)this._MissingSoftCurrencyHeader;
            messageConfig._Message = (string)this._MissingSoftCurrencyMessage;
            return messageConfig;
        }

        /// <summary>
        /// Start general message sequence, display info about the message and confirm calling
        /// a callback.
        /// </summary>
        /// <param name="generalMessageConfiguration">Message configuration</param>
        /// <param name="confirmMessageCallback">Confirm message callback</param>
        public void ShowGeneralMessage(GamePurchaseManager.GeneralMessageConfiguration generalMessageConfiguration, GamePurchaseManager.ConfirmGeneralMessageDelegate confirmMessageCallback) {
            // Do not proceed if another purchase is running
            if (IsPurchaseRunning) {
                Debug.LogError("GamePurchaseManager: Cannot display new message while another is already displayed!");
                return;
            }

            if (generalMessageConfiguration == null) {
                Debug.LogError("GamePurchaseManager: Cannot display message with empty data!");
                return;
            }

            _CurrentGeneralMessageConfig = generalMessageConfiguration;
            // General messages reuse the purchase callback slot so IsPurchaseRunning also blocks
            // purchases while a message is shown. The wrapper always returns true.
            _CurrentExecutePurchaseCallback = (GamePurchaseManager.ExecutePurchaseDelegate)((GamePurchaseManager.ExecutePurchaseDelegate)(() => {
                // A null confirmMessageCallback is not checked here and would throw only when the
                // player confirms.
                confirmMessageCallback();
                return true;
            }));
            StartGeneralmessage();
        }

        /// <summary>
        /// Start general message sequence, display info about the message and confirm without restraints.
        /// </summary>
        /// <param name="generalMessageConfiguration">Message configuration</param>
        public void ShowGeneralMessage(GamePurchaseManager.GeneralMessageConfiguration generalMessageConfiguration) {
            this.ShowGeneralMessage(generalMessageConfiguration, (GamePurchaseManager.ConfirmGeneralMessageDelegate)(() => {}));
        }

        #endregion

        #region MonoBehaviour Functions

        /// <summary>
        /// First instance becomes the singleton. Later copies log an error and stay alive without
        /// registering, so Get() always returns the first one.
        /// </summary>
        protected void Awake() {
            if (GamePurchaseManager._Instance == null) {
                GamePurchaseManager._Instance = this;
            } else {
                Debug.LogError("GamePurchaseManager: Instance already exists on GameObject: " + this.gameObject.name);
                return;
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Clear all informations (cost configuration, callbacks etc) from memory.
        /// </summary>
        private void Clear() {
            // Every flow ends here. Nulling the callback is what lets a new purchase or message
            // start.
            _CurrentSCPurchaseConfig = null;
            _CurrentHCPurchaseConfig = null;
            _CurrentGeneralMessageConfig = null;
            _CurrentExecutePurchaseCallback = null;

            // Close purchase message box
            if (GamePurchaseMessageBoxScreen.Get().IsOpenedOrOpening) {
                // Closing the box from here may fire its close delegate. That delegate is
                // CancelPurchase, which calls Clear() again; the state is already null by then.
                Debug.LogWarning("GamePurchaseManager: Purchase Message box is opened!");
                GamePurchaseMessageBoxScreen.Get().CloseScreen();
            }
        }

        /// <summary>
        /// Cancel current purchase.
        /// </summary>
        private void CancelPurchase() {
            Clear();
        }

        #region Soft Currency purchase

        /// <summary>
        /// Start generic purchase process.
        /// </summary>
        private void StartSoftCurrencyPurchase() {
            // Check if we have enough Soft Currency
            if (PlayerDataHandler.CanSpendSoftCurrency(_CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost)) {
                // If we have enough SC just finish purchase
                this.FinishSoftCurrencyPurchaseSuccess();
            } else {
                // If we don't have enough Soft Currency check if we can buy it using the Hard Currency
                OfferHardCurrencyInsteadOfSoftCurrencyPurchase();
            }
        }

        /// <summary>
        /// Display info that we don't have enough soft currency for this purchase and we can buy it when we have enough hard currency.
        /// </summary>
        private void OfferHardCurrencyInsteadOfSoftCurrencyPurchase() {
            // Create message box
            GamePurchaseMessageBoxScreen.MessageConfig messageConfig = CreateMissingSoftCurrencyMessageConfig();
            // Missing amount and its hard currency price are computed once, when the offer is
            // shown. Confirming uses these stored values, not a fresh calculation.
            _CurrentSCPurchaseConfig._MissingSoftCurrency = PlayerDataHandler.CalcMissingSoftCurrency(_CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost);
            _CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency = GameData.Get().PlayerDataHandler.CalcSoftCurrencyToHardCurrency(_CurrentSCPurchaseConfig._MissingSoftCurrency);
            messageConfig._Icon = _CurrentSCPurchaseConfig._PurchaseConfig._BadIcon;
            // Button shows the hard currency price of the missing soft currency, not the full
            // cost.
            messageConfig._PurchaseButtonLabel = _CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency.ToString();
            messageConfig._Type = GamePurchaseMessageBoxScreen.MessageType.MissingSoftCurrency;
            messageConfig._MissingCurrency = new CurrencyValues(_CurrentSCPurchaseConfig._MissingSoftCurrency);
            messageConfig._OnPurchaseButtonClicked = new GamePurchaseMessageBoxScreen.OnPurchaseButtonClickedDelegate(PurchaseMissingSoftCurrencyForHardCurrency);
            // Closing the box without buying drops the whole purchase through Clear().
            messageConfig._OnClosedDelegate = new GamePurchaseMessageBoxScreen.OnClosedDelegate(CancelPurchase);

            // Display info message about not enough soft currency
            GamePurchaseMessageBoxScreen.Get().DisplayMessage(messageConfig);
        }

        /// <summary>
        /// Buy the rest of the Soft Currency using Hard Currency.
        /// </summary>
        private void PurchaseMissingSoftCurrencyForHardCurrency() {
            // Check the Hard Currency
            if (PlayerDataHandler.CanSpendHardCurrency(_CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency)) {
                // We have enough Hard Currency
                FinishPurchaseMissingSoftCurrencyForHardCurrency();
            } else {
                // Not enough Hard Currency - purchase failed, offer a shop
                DisplayMissingHardCurrencyMessage(PlayerDataHandler.CalcMissingHardCurrency(_CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency), _CurrentSCPurchaseConfig._PurchaseConfig._BadIcon);
            }
        }

        /// <summary>
        /// Finish the purchase.
        /// </summary>
        private void FinishSoftCurrencyPurchaseSuccess() {
            // We have enough Soft Currency
            if (PlayerDataHandler.CanSpendSoftCurrency(_CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost)) {
                // Execute purchase with callback and if it returns true just remove resources.
                // If callback failed then do nothing!
                if (_CurrentExecutePurchaseCallback()) {
                    // Currency is spent only after the callback reports success. The cost is
                    // checked again just above because the balance may have changed while a box
                    // was open.
                    PlayerDataHandler.SpendSoftCurrency(_CurrentSCPurchaseConfig._CostConfig._SoftCurrencyCost);
                }
                // Clear() runs whether or not the callback returned true, so a false return ends
                // the purchase without spending.
                Clear();
            } else {
                // Not enough money, ask if user wants to get more instead of the current Soft Currency using Hard Currency.
                // User can still cancel the purchase.
                StartSoftCurrencyPurchase();
            }
        }

        /// <summary>
        /// Finish purchase for the rest of the Soft Currency using Hard Currency.
        /// </summary>
        private void FinishPurchaseMissingSoftCurrencyForHardCurrency() {
            // We have enough Hard Currency
            if (PlayerDataHandler.CanSpendHardCurrency(_CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency)) {
                // Store soft currency, clear the rest
                PlayerDataHandler.AddSoftCurrency(_CurrentSCPurchaseConfig._MissingSoftCurrency);
                // Soft currency is added before hard currency is spent. Both happen only after
                // CanSpendHardCurrency passed just above.
                PlayerDataHandler.SpendHardCurrency(_CurrentSCPurchaseConfig._HardCurrencyForMissingSoftCurrency);
                // Soft currency was topped up, so the flow restarts. The normal case then finishes
                // through FinishSoftCurrencyPurchaseSuccess; if the balance is still short, the
                // offer is shown again.
                StartSoftCurrencyPurchase();
            } else {
                // We don't have enough resources, ask if user wants to purchase more with Hard Currency.
                // User is still able to cancel the purchase and does not spend Hard Currency.
                PurchaseMissingSoftCurrencyForHardCurrency();
            }
        }

        #endregion

        #region Hard currency purchase

        private void StartHardCurrencyPurchase() {
            OfferHardCurrencyPurchase();
        }

        /// <summary>
        /// Display purchase info window.
        /// </summary>
        private void OfferHardCurrencyPurchase() {
            // If there's no name and question we do not display the window - we use generic window
            if (StringExtensions.IsEmptyOrNull(_CurrentHCPurchaseConfig._PurchaseConfig._PurchaseNameLocKey) && StringExtensions.IsEmptyOrNull(_CurrentHCPurchaseConfig._PurchaseConfig._PurchaseQuestionLocKey)) {
                // With both keys empty no confirmation is shown and the buy happens at once.
                this.DoHardCurrencyPurchase();
            } else {
                // Create message box
                GamePurchaseMessageBoxScreen.MessageConfig messageConfig = new GamePurchaseMessageBoxScreen.MessageConfig();
                messageConfig._Header = Localisation.Get().GetString(_CurrentHCPurchaseConfig._PurchaseConfig._PurchaseNameLocKey);
                messageConfig._Message = Localisation.Get().GetString(_CurrentHCPurchaseConfig._PurchaseConfig._PurchaseQuestionLocKey);
                messageConfig._Icon = _CurrentHCPurchaseConfig._PurchaseConfig._GoodIcon;
                messageConfig._PurchaseButtonLabel = _CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost.ToString();
                messageConfig._Type = GamePurchaseMessageBoxScreen.MessageType.PurchaseForHardCurrency;
                // Missing amount is passed so the box can show how much hard currency is short. It
                // may be zero when the player can afford the item.
                messageConfig._MissingCurrency = new CurrencyValues(PlayerDataHandler.CalcMissingHardCurrency(_CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost));
                messageConfig._OnPurchaseButtonClicked = new GamePurchaseMessageBoxScreen.OnPurchaseButtonClickedDelegate(this.DoHardCurrencyPurchase);
                messageConfig._OnClosedDelegate = new GamePurchaseMessageBoxScreen.OnClosedDelegate(CancelPurchase);

                // Display purchase info message
                GamePurchaseMessageBoxScreen.Get().DisplayMessage(messageConfig);
            }            
        }

        /// <summary>
        /// Buy purchase using Hard Currency.
        /// </summary>
        private void DoHardCurrencyPurchase() {
            // Check the Hard Currency
            if (PlayerDataHandler.CanSpendHardCurrency(_CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost)) {
                // We have enough Hard Currency
                this.FinishHardCurrencyPurchaseSuccess();
            } else {
                // Not enough Hard Currency - purchase failed, offer a shop
                DisplayMissingHardCurrencyMessage(PlayerDataHandler.CalcMissingHardCurrency(_CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost), _CurrentHCPurchaseConfig._PurchaseConfig._BadIcon);
            }
        }

        /// <summary>
        /// Finish the purchase.
        /// </summary>
        private void FinishHardCurrencyPurchaseSuccess() {
            // We have enough Hard Currency
            if (PlayerDataHandler.CanSpendHardCurrency(_CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost)) {
                // Execute purchase with callback and if it returns true just remove resources.
                // If callback failed then do nothing!
                if (_CurrentExecutePurchaseCallback()) {
                    // Same rule as the soft currency path: spend only when the callback returns
                    // true, then always clear.
                    PlayerDataHandler.SpendHardCurrency(_CurrentHCPurchaseConfig._CostConfig._HardCurrencyCost);
                }
                Clear();
            } else {
                // Not enough money, ask if user wants to get more instead of the current Hard Currency.
                // User can still cancel the purchase.
                DoHardCurrencyPurchase();
            }
        }

        #endregion

        #region General Message

        private void StartGeneralmessage() {
            // Create message box
            GamePurchaseMessageBoxScreen.MessageConfig messageConfig = new GamePurchaseMessageBoxScreen.MessageConfig();
            bool displaySoftCurrency = _CurrentGeneralMessageConfig._DisplaySoftCurrency;

            messageConfig._Header = Localisation.Get().GetString(_CurrentGeneralMessageConfig._HeaderLocKey);
            messageConfig._Message = Localisation.Get().GetString(_CurrentGeneralMessageConfig._MessageLocKey);
            messageConfig._Icon = _CurrentGeneralMessageConfig._Icon;
            // Empty label text becomes null, which the box uses to tell that no label text was
            // given.
            messageConfig._PurchaseButtonLabel = (StringExtensions.IsEmptyOrNull(_CurrentGeneralMessageConfig.ButtonLabelText) ? null : _CurrentGeneralMessageConfig.ButtonLabelText);
            // The flag only picks which currency the box shows. A general message never charges
            // anything.
            messageConfig._Type = (displaySoftCurrency ? GamePurchaseMessageBoxScreen.MessageType.GeneralMessageWithCurrency : GamePurchaseMessageBoxScreen.MessageType.PurchaseForHardCurrency);
            // Only the soft currency field is filled in, with the amount from the message
            // configuration.
            messageConfig._MissingCurrency = new CurrencyValues();
            messageConfig._MissingCurrency._SoftCurrency = _CurrentGeneralMessageConfig._SoftCurrency;
            messageConfig._OnPurchaseButtonClicked = new GamePurchaseMessageBoxScreen.OnPurchaseButtonClickedDelegate(ConfirmGeneralMessage);
            messageConfig._OnClosedDelegate = new GamePurchaseMessageBoxScreen.OnClosedDelegate(CancelPurchase);

            // Display general message
            GamePurchaseMessageBoxScreen.Get().DisplayMessage(messageConfig);
        }    

        /// <summary>
        /// Confirm using confirm messages.
        /// </summary>
        private void ConfirmGeneralMessage() {
            // The return value is ignored; messages never spend currency.
            _CurrentExecutePurchaseCallback();
            Clear();
        }

        #endregion        

        /// <summary>
        /// Offer user a hard currency shop.
        /// </summary>
        public void DisplayMissingHardCurrencyMessage(int missingHardCurrency, Sprite icon) {
            // Create message box
            GamePurchaseMessageBoxScreen.MessageConfig messageConfig = new GamePurchaseMessageBoxScreen.MessageConfig();
            messageConfig._Header = (string)this._MissingHardCurrencyHeader;
            messageConfig._Message = (string)this._MissingHardCurrencyMessage;
            messageConfig._Icon = icon;
            messageConfig._PurchaseButtonLabel = (string)this._MissingHardCurrencyButton;
            messageConfig._Type = GamePurchaseMessageBoxScreen.MessageType.OfferShop;
            messageConfig._MissingCurrency = new CurrencyValues(missingHardCurrency);
            messageConfig._OnPurchaseButtonClicked = new GamePurchaseMessageBoxScreen.OnPurchaseButtonClickedDelegate(GoToHardCurrencyShop);
            messageConfig._OnClosedDelegate = new GamePurchaseMessageBoxScreen.OnClosedDelegate(CancelPurchase);

            // Display info message about not enough hard currency
            GamePurchaseMessageBoxScreen.Get().DisplayMessage(messageConfig);
        }

        /// <summary>
        /// Go to the hard currency shop.
        /// </summary>
        private void GoToHardCurrencyShop() {
            // Shop is opened before the purchase is cleared. The pending purchase is dropped, so
            // after buying hard currency the player must start the purchase again.
            Our.UI.ShopScreen.Get().OpenScreen();
            // Clear() closes the message box if it is still open.
            this.CancelPurchase();
        }

        #endregion

        /// <summary>
        /// Purchase purchase configuration containing all informations that we need to display and finish a purchase.
        /// NOTE: Add here all informations that are not static/const.
        /// </summary>
        [Serializable]
        public class PurchaseForSoftCurrencyConfiguration {
            /** Icon for message box indicating that user doesn't have enough currency. **/
            [Tooltip("Icon for message box indicating that user doesn't have enough currency.")]
            [SerializeField]
            public Sprite _BadIcon;
        }

        /// <summary>
        /// Purchase purchase configuration containing all informations that we need to display and finish a purchase.
        /// NOTE: Add here all informations that are not static/const.
        /// </summary>
        [Serializable]
        public class PurchaseForHardCurrencyConfiguration {
            /** Icon to be displayed when user has enough Hard Currency for the purchase. **/
            [SerializeField]
            [Tooltip("Icon to be displayed when user has enough Hard Currency for the purchase.")]
            public Sprite _GoodIcon;
            /** Icon to be displayed when user has not enough Hard Currency for the purchase. **/
            [Tooltip("Icon to be displayed when user has not enough Hard Currency for the purchase.")]
            [SerializeField]
            public Sprite _BadIcon;
            /** Localization key for name of this purchase to be displayed in purchase message box's title. **/
            [Tooltip("Localization key for name of this purchase to be displayed in purchase message box's title.")]
            [LocalisedString]
            [SerializeField]
            public string _PurchaseNameLocKey = string.Empty;
            /** Localization key for question to be displayed to the user in purchase message box. **/
            [Tooltip("Localization key for question to be displayed to the user in purchase message box.")]
            [LocalisedString]
            [SerializeField]
            public string _PurchaseQuestionLocKey = string.Empty;
        }

        /// <summary>
        /// Message box configuration containing all informations that we need to display and finish a message.
        /// </summary>
        [Serializable]
        public class GeneralMessageConfiguration {
            /** Icon for this message. **/
            [SerializeField]
            [Tooltip("Icon for this message.")]
            public Sprite _Icon;
            /** Localization key for this header. **/
            [SerializeField]
            [Tooltip("Localization key for this header.")]
            [LocalisedString]
            public string _HeaderLocKey = string.Empty;
            /** Localization key for this message. **/
            [SerializeField]
            [Tooltip("Localization key for this message.")]
            [LocalisedString]
            public string _MessageLocKey = string.Empty;
            /** Localization key for button label. Leave it empty to hide the button. **/
            [SerializeField]
            [Tooltip("Localization key for button label. Leave it empty to hide the button.")]
            [LocalisedString]
            private string _ButtonLabelLocKey = string.Empty;
            /** If display soft currency. **/
            [NonSerialized]
            public bool _DisplaySoftCurrency;
            [NonSerialized]
            public SoftCurrency _SoftCurrency;
            /// <summary>
            /// Cached label text. Once it is non-empty, the getter no longer reads the localisation
            /// key.
            /// </summary>
            private string _ButtonLabelText = string.Empty;

            public string ButtonLabelLocKey {
                get {
                    return _ButtonLabelLocKey;
                }
            }

            /// <summary>
            /// Reading the property fills the cache from the key the first time. Setting an empty
            /// string makes the next read localise the key again.
            /// </summary>
            public string ButtonLabelText {
                get {
                    UpdateButtonLabelText();
                    return _ButtonLabelText;
                }
                set {
                    _ButtonLabelText = value;
                }
            }

            /// <summary>
            /// Overrides the cache with a label formatted from the key, for example a label built
            /// with numeric arguments.
            /// </summary>
            public void FormatButtonLabelText(params object[] args) {
                _ButtonLabelText = Localisation.Get().GetString(_ButtonLabelLocKey, args);
            }

            private void UpdateButtonLabelText() {
                if (StringExtensions.IsEmptyOrNull(_ButtonLabelText)) {
                    // Empty key leaves the label empty, which hides the button.
                    if (StringExtensions.IsEmptyOrNull(_ButtonLabelLocKey)) {
                        _ButtonLabelText = string.Empty;
                    } else {
                        _ButtonLabelText = Localisation.Get().GetString(_ButtonLabelLocKey);
                    }
                }
            }
        }

        private class SoftCurrencyPurchase {
            public GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _PurchaseConfig;
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _CostConfig;
            public SoftCurrency _MissingSoftCurrency;
            /// <summary>
            /// Price in hard currency of _MissingSoftCurrency, stored when the offer is shown.
            /// </summary>
            public int _HardCurrencyForMissingSoftCurrency;

            public SoftCurrencyPurchase(GamePurchaseManager.PurchaseForSoftCurrencyConfiguration purchaseConfig, BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration costConfig) {
                _PurchaseConfig = purchaseConfig;
                _CostConfig = costConfig;
            }
        }

        private class HardCurrencyPurchase {
            public GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchaseConfig;
            public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _CostConfig;

            public HardCurrencyPurchase(GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchaseConfig, BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration costConfig) {
                _PurchaseConfig = purchaseConfig;
                _CostConfig = costConfig;
            }
        }

        /// <summary>
        /// Callback when executing purchase.
        /// </summary>
        /// <returns>True if we want to remove resources, false if we sold item (there are 0 left) and we don't want to remove resources, but we still close the window</returns>
        public delegate bool ExecutePurchaseDelegate();

        /// <summary>
        /// Callback when confirming message.
        /// </summary>
        public delegate void ConfirmGeneralMessageDelegate();
    }
}
