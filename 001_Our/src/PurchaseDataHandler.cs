/*
 * Runs shop purchases for IShopItem items. MakePurchase checks hard-currency funds or asks for
 * confirmation. ExecutePurchase either pays from hard currency or starts a store purchase through
 * IAPManager, whose reply arrives later in OnPurchaseResult. Both paths end in
 * FinishExecutePurchase, which applies the item, charges hard currency and reports real-money
 * hard-currency rewards. The handler also owns the army surplus item data, serialized with it and
 * handed by reference to its item handler at initialization.
 */
using UnityEngine;
using Our.UI;
using Our.TableEditor;
using Newtonsoft.Json;

namespace Our
{
    [JsonObject( MemberSerialization.OptIn )]
    public class PurchaseDataHandler : GameDataHandlerBase
    {
        private const string TAG = "PurchaseDataHandler: ";

        /// <summary>
        /// The item handler receives this same object in Initialize_ArmySurplus, so changes made
        /// through either side are shared.
        /// </summary>
        [SerializeField, JsonProperty]
        private ArmySurplusShopItemData _ArmySurplusShopItemData;

        /// <summary>
        /// Invoked after any item reports a successful ExecutePurchase, whether paid with hard
        /// currency or real money.
        /// </summary>
        public System.Action _OnPurchaseExecuted = null;

        [SerializeField]
        private LocalisedString _NotEnoughDiamondsMessage;

        [SerializeField]
        private LocalisedString _OnPurchaseFailedString;

        [SerializeField]
        private LocalisedString _IAPNotInitializedErrorString;

        [SerializeField]
        public ArmySurplusShopItemDataHandler _ArmySurplusShopItemDataHandler;

        override public string GameDataTypeID
        {
            get { return "PurchaseDataHandler"; }
        }

        public bool IAPInitialized
        {
            // A missing manager counts as not initialized rather than throwing.
            get { return IAPManager.Get() != null && IAPManager.Get().ManagerReady; }
        }

        public PurchaseDataHandler()
        {
            _NotEnoughDiamondsMessage = new LocalisedString( "GAME_PURCHASE_MSG_BOX_WARNING_HARD" );
            _OnPurchaseFailedString = new LocalisedString( "PURCHASE_FAILED" );
            _IAPNotInitializedErrorString = new LocalisedString( "IAP_NOT_INITIALIZED" );

            _ArmySurplusShopItemDataHandler = new ArmySurplusShopItemDataHandler();
            _ArmySurplusShopItemData = new ArmySurplusShopItemData();
        }

        override public void Initialize()
        {
            base.Initialize();
            Initialize_ArmySurplus();
        }

        /// <summary>
        /// Prepares the army surplus item without running base.Initialize.
        /// </summary>
        public void InitializeNotRunning()
        {
            Initialize_ArmySurplus();
        }

        public void MakePurchase( IShopItem shopItem )
        {
            // A hard-currency shortage warns at once and skips the confirmation dialog; every
            // other case asks first.
            if ( shopItem.ItemCostType == ShopItemCostType.HardCurrency && !CanMakePurchaseForHC( shopItem ) )
            {
                SimpleMessagePopup.Get().ShowWarning( _NotEnoughDiamondsMessage );
            }
            else
            {
                string question = "Dou you want to make this purchase?";
                if ( !shopItem.OverridePurchaseQuestion.IsEmptyOrNull() )
                {
                    question = shopItem.OverridePurchaseQuestion;
                }
                MessageBoxScreen.Ask( question, MessageBoxScreen.MessageIconType.Info, () =>
                    {
                        ExecutePurchase( shopItem );
                    } );
            }
        }

        bool CanMakePurchaseForHC( IShopItem shopItem )
        {
            // The cost is rounded with Mathf.RoundToInt, half to even, so a cost of 99.5 is
            // checked as 100.
            return shopItem.ItemCostType == ShopItemCostType.HardCurrency && GameData.Get().PlayerDataHandler.CanSpendHardCurrency( Mathf.RoundToInt( shopItem.ItemCost ) );
        }

        void ExecutePurchase( IShopItem shopItem )
        {
            if ( shopItem.ItemCostType == ShopItemCostType.HardCurrency )
            {
                // Funds are checked again because the balance can change while the dialog is open;
                // if they fall short, the purchase ends without a message.
                if ( CanMakePurchaseForHC( shopItem ) )
                {
                    FinishExecutePurchase( shopItem );
                }
            }
            else if ( shopItem.ItemCostType == ShopItemCostType.RealMoney && !shopItem.SkuGameCode.IsEmptyOrNull() )
            {
                // Only items with a SKU reach this point; the store result comes back through
                // OnPurchaseResult.
                if ( IAPInitialized )
                {
                    IAPManager.Purchase( shopItem.SkuGameCode, ( itemString, result ) =>
                        {
                            OnPurchaseResult( itemString, result, shopItem );
                        } );
                }
                else
                {
                    MessageBoxScreen.ShowMessage( _IAPNotInitializedErrorString, MessageBoxScreen.MessageIconType.Warning );
                }
            }
        }

        private void FinishExecutePurchase( IShopItem shopItem )
        {
            // Read before the item runs, so the charge matches the price at that moment even if
            // running the item changes ItemCost.
            int currentCost = Mathf.RoundToInt( shopItem.ItemCost );
            // Nothing is charged, signalled or reported unless the item itself reports success.
            if ( shopItem.ExecutePurchase() )
            {
                if ( shopItem.ItemCostType == ShopItemCostType.HardCurrency )
                {
                    GameData.Get().PlayerDataHandler.SpendHardCurrency( currentCost );
                }

                if ( _OnPurchaseExecuted != null )
                {
                    _OnPurchaseExecuted();
                }

                if ( shopItem.ItemCostType == ShopItemCostType.RealMoney && AnalyticsEventSender.Get() != null )
                {
                    ShopItemImmediateResourceBase immediateShopItem = shopItem as ShopItemImmediateResourceBase;
                    if ( immediateShopItem != null && immediateShopItem.RewardType == ShopItemImmediateResourceBase.ResourceRewardType.HardCurrency )
                    {
                        // Only real-money items that reward hard currency are saved to local
                        // storage at once and reported, with the reward truncated to int.
                        int reward = ( int ) immediateShopItem.Reward;
                        GameSaveController.Get().SerializeToLocalStorage();
                        AnalyticsEventSender.Get().SendHardCurrencyAcquiredInorganically( reward );
                    }
                }
            }
        }

        void OnPurchaseResult( string itemString, IAPClientInterface.PurchaseProcessResult resultType, IShopItem shopItem )
        {
            // Any result other than Purchased is logged and shown to the player as a failure.
            if ( resultType == IAPClientInterface.PurchaseProcessResult.Purchased )
            {
                FinishExecutePurchase( shopItem );
            }
            else
            {
                Debug.Log( TAG + "Purchase result; SKU: {0}, item: {1}, result: {2}.".Format_( shopItem.SkuGameCode, itemString, resultType ) );
                MessageBoxScreen.ShowMessage( _OnPurchaseFailedString, MessageBoxScreen.MessageIconType.Warning );
            }
        }

        void Initialize_ArmySurplus()
        {
            _ArmySurplusShopItemDataHandler.Initialize( _ArmySurplusShopItemData );
        }
    }
}
