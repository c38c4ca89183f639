/*
 * Base GUI for one shop item, accepting any IShopItem. On rebuild it shows the item name, the
 * new-item marker and a cost indicator instantiated from the prefab the parent ShopScreen provides
 * for the item's cost type. Clicks on its button are forwarded through _OnItemButtonClicked, and
 * while its screen is visible each executed purchase rebuilds it. Subclasses narrow
 * CheckDataValidity and can toggle the button with SetButtonEnabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class ShopScreenItemDataGuiBase : GuiDataComponentBase
    {
        public delegate void OnItemButtonClickedDelegate();

        private const string TAG = "ShopScreenItemDataGuiBase: ";

        private Button      _ItemButton;
        private Text        _ItemNameText;
        private Transform   _CostParent;
        private Transform   _NewItemIndicator;

        /// <summary>
        /// Serialized so an indicator created in the editor is still known later and gets replaced
        /// instead of piling up under the cost parent.
        /// </summary>
        [HideInInspector, SerializeField]
        private RectTransform  _CostIndicator;

        private ShopScreen _ShopScreenParent;

        public OnItemButtonClickedDelegate _OnItemButtonClicked;

        [SerializeField, RequiredComponentID( typeof( Button ), true )]
        protected string _ItemButtonComponentID = "item_button";
        [SerializeField, RequiredComponentID( typeof( Text ), true )]
        protected string _ItemNameTextComponentID = "item_name_text";
        [SerializeField, RequiredComponentID( typeof( Transform ), true )]
        protected string _CostParentComponentID = "cost_parent";
        [SerializeField, RequiredComponentID( typeof( Transform ), true )]
        protected string _NewItemIndicatorComponentID = "new_item_indicator";

        private void UpdateComponentsWithID()
        {
            _ItemButton       = NewComponentsWithID.GetRegisteredComponent< Button >( _ItemButtonComponentID );
            _ItemNameText     = NewComponentsWithID.GetRegisteredComponent< Text >( _ItemNameTextComponentID );
            _CostParent       = NewComponentsWithID.GetRegisteredComponent< Transform >( _CostParentComponentID );
            _NewItemIndicator = NewComponentsWithID.GetRegisteredComponent< Transform >( _NewItemIndicatorComponentID );
        }

        public IShopItem ShopItemData { get { return Data as IShopItem; } }

        public override bool CheckDataValidity( object data )
        {
            return ( data as IShopItem != null );
        }

        protected void SetButtonEnabled( bool enabled )
        {
            _ItemButton.interactable = enabled;
        }

        protected override void RebuildGUI()
        {
            // Nothing is rebuilt until data that is an IShopItem has been set.
            if ( ShopItemData != null )
            {
                if ( Application.isPlaying )
                {
                    _ItemNameText.text = ShopItemData.ItemName;
                }
                else
                {
                    // Placeholder shown in the editor, where item names are not read.
                    _ItemNameText.text = "{Item name}";
                }

                UpdateCostIndicator();

                _NewItemIndicator.gameObject.SetActive( ShopItemData.IsItemNew );
            }
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            GameData.Get().PurchaseDataHandler._OnPurchaseExecuted += OnPurchaseExecuted;
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            GameData.Get().PurchaseDataHandler._OnPurchaseExecuted -= OnPurchaseExecuted;
        }

        /// <summary>
        /// Picks the indicator prefab by cost type: RealMoney and HardCurrency map to the parent's
        /// prefabs, and any other type leaves costIndicator null, in which case the existing
        /// indicator is left as it is. Otherwise the old indicator is destroyed and a fresh copy of
        /// the prefab is filled in, placed first under the cost parent and stretched to fill it.
        /// </summary>
        private void UpdateCostIndicator()
        {
            // Found once and cached; the search only succeeds while this object sits under a
            // ShopScreen.
            if ( _ShopScreenParent == null )
            {
                _ShopScreenParent = GetComponentInParent< ShopScreen >();
            }

            ShopScreen.ICostIndicator costIndicator = null;
            switch ( ShopItemData.ItemCostType )
            {
                case ShopItemCostType.RealMoney:
                    costIndicator = _ShopScreenParent.MoneyCostIndicatorPrefab;
                    break;

                case ShopItemCostType.HardCurrency:
                    costIndicator = _ShopScreenParent.HardCurrencyCostIndicatorPrefab;
                    break;
            }
            if ( costIndicator != null )
            {
                if ( _CostIndicator != null )
                {
                    // Destroy is deferred and only allowed in play mode, so edit mode uses
                    // DestroyImmediate.
                    if ( Application.isPlaying )
                    {
                        Destroy( _CostIndicator.gameObject );
                    }
                    else
                    {
                        DestroyImmediate( _CostIndicator.gameObject );
                    }

                    _CostIndicator = null;
                }

                var indicatorGO = OurPrefabUtils.Instatiate( costIndicator.gameObject ) as GameObject;
                _CostIndicator = indicatorGO.GetOrAddComponent< RectTransform >();

                var indicator = indicatorGO.GetComponent< ShopScreen.ICostIndicator >();
                indicator.SetValue( ShopItemData.ItemCost );

                // Only the money indicator takes a currency symbol, read from the ShopScreen
                // setting.
                var moneyCostIndicator = indicator as ShopScreenMoneyCostIndicator;
                if ( moneyCostIndicator != null )
                {
                    moneyCostIndicator.SetCurrencySymbol( _ShopScreenParent.RealCurrencySymbol );
                }

                _CostIndicator.SetParent( _CostParent, false );
                _CostIndicator.SetAsFirstSibling();

                _CostIndicator.SetAnchorsToFillParent();
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            // Own parts are resolved before base.Awake, and the button listener is added after it.
            base.Awake();

            // A click is relayed to whatever delegate is set on _OnItemButtonClicked, such as
            // ShopScreenItemButtom's purchase handler.
            _ItemButton.onClick.AddListener( OnItemButtonClicked );
        }

        private void OnItemButtonClicked()
        {
            if ( _OnItemButtonClicked != null )
            {
                _OnItemButtonClicked();
            }
        }

        private void OnPurchaseExecuted()
        {
            // Redraws the name, cost and new marker from the current item data after each
            // purchase.
            RebuildGUI();
        }
    }
}
