/*
 * Item button that pairs with the item data GUI on the same GameObject. Initialize hands that GUI
 * the shop item and subscribes to its click, and a click asks the purchase handler to buy that
 * item. Data reads back the GUI's item, which ShopScreen uses for sorting, visibility and new-item
 * counts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class ShopScreenItemButtom : MonoBehaviour
    {
        public delegate void OnPurchaseExecutedDelegate();

        private const string TAG = "ShopScreenItemButtom: ";

        private NewRequiredComponentsWithID _NewComponentsWithID;

        private ShopScreenItemDataGuiBase _ShopScreenItemDataGui;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if ( _NewComponentsWithID == null )
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent< NewRequiredComponentsWithID >();
                }

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
        }

        public IShopItem Data { get { return _ShopScreenItemDataGui.ShopItemData; } }

        /// <summary>
        /// Requires Awake to have found the data GUI; the -= before += keeps a single subscription
        /// when the same button is reinitialized.
        /// </summary>
        public void Initialize( IShopItem itemData )
        {
            _ShopScreenItemDataGui.SetData( itemData );

            _ShopScreenItemDataGui._OnItemButtonClicked -= OnItemButtonClicked;
            _ShopScreenItemDataGui._OnItemButtonClicked += OnItemButtonClicked;
        }

        protected void Awake()
        {
            UpdateRefences();
        }

        private void UpdateRefences()
        {
            UpdateComponentsWithID();

            _ShopScreenItemDataGui = GetComponent< ShopScreenItemDataGuiBase >();
        }

        private void OnItemButtonClicked()
        {
            // Buys the item currently held by the data GUI, so a reinitialized button buys its new
            // item.
            GameData.Get().PurchaseDataHandler.MakePurchase( _ShopScreenItemDataGui.ShopItemData );
        }
    }
}
