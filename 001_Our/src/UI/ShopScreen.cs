/*
 * Builds and runs the shop screen. It keeps one static instance, plus a pool of item buttons and a
 * pool of category buttons under two container transforms. Both pools are created, reused or
 * destroyed to match the serialized item data lists and category data. On Awake it resolves its UI
 * parts by ID, wires the close buttons and builds both pools. Each time it becomes visible it
 * rebuilds the item buttons, selects the Resources category and refreshes the new-item counts.
 * Category clicks switch which item buttons are active, and while the screen is visible each
 * executed purchase re-evaluates that visibility. The same build methods also run from the editor
 * context menu, where objects are destroyed immediately instead of deferred.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class ShopScreen : BaseUnityUIScreen
    {
        private const string TAG = "ShopScreen: ";

        /// <summary>
        /// Set by the first ShopScreen to run Awake and returned by Get; any later instance logs an
        /// error and the first one stays in place.
        /// </summary>
        private static ShopScreen _Instance;

        /// <summary>
        /// Every button registered under the close-button ID; Awake gives each of them the close
        /// handler.
        /// </summary>
        private List< Button >        _CloseScreenButtons;
        private Transform             _ItemButtonsParent;
        private Transform             _CategoryButtonsParent;
        private ScrollRect            _ScrollRectWithItems;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        [SerializeField, RequiredComponentID( typeof( Button ), true )]
        protected string _CloseScreenButtonComponentID = "close_screen_button";

        [SerializeField, RequiredComponentID( typeof( Transform ), true )]
        protected string _ItemButtonsParentComponentID = "item_buttons_parent";

        [SerializeField, RequiredComponentID( typeof( Transform ), true )]
        protected string _CategoryButtonsParentComponentID = "category_buttons_parent";

        [SerializeField, RequiredComponentID( typeof( ScrollRect ), true )]
        protected string _ScrollRectWithItemsComponentID = "scroll_rect_with_items";

        [SerializeField]
        private ShopScreenMoneyCostIndicator        _MoneyCostIndicatorPrefab;
        [SerializeField]
        private ShopScreenHardCurrencyCostIndicator _HardCurrencyCostIndicatorPrefab;
        [SerializeField]
        private List< ShopScreenItemButtom >        _ItemPrefabs;
        [SerializeField]
        private ShopScreenCategoryButton            _CategoryButtonPrefab;

        /// <summary>
        /// Item data for the first two groups of item buttons; the order of these lists decides
        /// which slot, and so which existing button, each item is matched to before the priority
        /// sort.
        /// </summary>
        [SerializeField]
        private List< ShopItemHCForMoney >    _ItemDataHCForMoney = new List< ShopItemHCForMoney >();
        [SerializeField]
        private List< ShopItemRelativeSCForHC > _ItemDataRelativeSCForHC = new List< ShopItemRelativeSCForHC >();

        [SerializeField]
        private string _RealCurrencySymbol = "€";

        [SerializeField]
        private List< ShopScreenCategoryButton.Data > _ShopScreenCategoryButtonsData = new List< ShopScreenCategoryButton.Data >();

        /// <summary>
        /// Hidden but serialized, so buttons created from the editor context menu persist with the
        /// scene and are reused rather than duplicated when the list is rebuilt at runtime.
        /// </summary>
        [HideInInspector, SerializeField]
        private List< ShopScreenItemButtom > _ItemButtons = new List< ShopScreenItemButtom >();

        [HideInInspector, SerializeField]
        private List< ShopScreenCategoryButton > _CategoryButtons = new List< ShopScreenCategoryButton >();

        /// <summary>
        /// Category whose item buttons are shown; only SwitchCategory sets it.
        /// </summary>
        private ShopItemCategory _CurrentCategory;

        /// <summary>
        /// Found or added on first access and then cached, so the lookups work even when called
        /// before anything else has set it.
        /// </summary>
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
            _CloseScreenButtons          = NewComponentsWithID.GetRegisteredComponents< Button >( _CloseScreenButtonComponentID );
            _ItemButtonsParent           = NewComponentsWithID.GetRegisteredComponent< Transform >( _ItemButtonsParentComponentID );
            _CategoryButtonsParent       = NewComponentsWithID.GetRegisteredComponent< Transform >( _CategoryButtonsParentComponentID );
            _ScrollRectWithItems         = NewComponentsWithID.GetRegisteredComponent< ScrollRect >( _ScrollRectWithItemsComponentID );
        }

        /// <summary>
        /// Implemented by cost indicator prefabs: gameObject lets an item GUI instantiate the
        /// prefab through this interface, and SetValue fills in the cost.
        /// </summary>
        public interface ICostIndicator
        {
            GameObject gameObject { get; }

            void SetValue( float value );
        }

        public ShopScreenMoneyCostIndicator        MoneyCostIndicatorPrefab        { get { return _MoneyCostIndicatorPrefab; } }
        public ShopScreenHardCurrencyCostIndicator HardCurrencyCostIndicatorPrefab { get { return _HardCurrencyCostIndicatorPrefab; } }

        public string RealCurrencySymbol { get { return _RealCurrencySymbol; } }

        public static ShopScreen Get()
        {
            return _Instance;
        }

        [ContextMenu( "Update Item Button Instances" )]
        protected void UpdateItemButtonInstances()
        {
            // The army surplus handler supplies the one item that is not taken from the serialized
            // lists.
            var purchaseDataHandler = GameData.Get().PurchaseDataHandler;

            // Drops entries whose objects were destroyed, which Unity reports as null, so the
            // index-based matching below only sees live buttons.
            _ItemButtons.RemoveAll( i => ( i == null ) );

            // One slot counter runs across all three groups. With 2 money items and 3 relative
            // items, they take slots 0-1 and 2-4, the army surplus item takes slot 5, and 6
            // buttons are kept.
            var buttonIndex = 0;

            for ( int j=0; j<_ItemDataHCForMoney.Count; j++ )
            {
                InitializeIndicatorButton( buttonIndex++, _ItemDataHCForMoney[j] );
            }

            for ( int j=0; j<_ItemDataRelativeSCForHC.Count; j++ )
            {
                InitializeIndicatorButton( buttonIndex++, _ItemDataRelativeSCForHC[j] );
            }

            InitializeIndicatorButton( buttonIndex++, purchaseDataHandler._ArmySurplusShopItemDataHandler );

            // destroy extra ones
            while ( _ItemButtons.Count > buttonIndex )
            {
                if ( Application.isPlaying )
                {
                    Destroy( _ItemButtons.Last().gameObject );
                }
                else
                {
                    DestroyImmediate( _ItemButtons.Last().gameObject );
                }

                _ItemButtons.RemoveLast();
            }

            // sort items by priority
            _ItemButtons.Sort( (lhs, rhs) => ( -( lhs.Data.SortPriority - rhs.Data.SortPriority ) ) );

            // reorder siblings
            for ( int j=0; j<_ItemButtons.Count; j++ )
            {
                _ItemButtons[j].transform.SetSiblingIndex( j );
            }
        }

        /// <summary>
        /// Puts a button able to show shopScreenItem into slot indicatorIndex of _ItemButtons. It
        /// reuses the first button at or after that slot whose data GUI accepts the item and moves
        /// it into place; slots before indicatorIndex already belong to earlier items and are not
        /// searched. Example: with [A, B] where only B accepts and index 0, B is removed from 1 and
        /// inserted at 0, giving [B, A]. If no button accepts, the first accepting prefab is
        /// instantiated and inserted at the slot.
        /// </summary>
        private void InitializeIndicatorButton( int indicatorIndex, IShopItem shopScreenItem )
        {
            ShopScreenItemButtom shopScreenItemButton = null;

            // try to find one of right type
            for ( int j=indicatorIndex; shopScreenItemButton == null && j<_ItemButtons.Count; j++ )
            {
                if ( _ItemButtons[j].GetComponent< ShopScreenItemDataGuiBase >().CheckDataValidity( shopScreenItem ) )
                {
                    shopScreenItemButton = _ItemButtons[j];

                    // sort it into order
                    if ( j != indicatorIndex )
                    {
                        _ItemButtons.RemoveAt( j );
                        _ItemButtons.Insert( indicatorIndex, shopScreenItemButton );
                    }
                }
            }

            // init the one or create a new one
            if ( shopScreenItemButton == null )
            {
                GameObject prefab = null;
                for ( int j=0; prefab == null && j<_ItemPrefabs.Count; j++ )
                {
                    if ( _ItemPrefabs[j].GetComponent< ShopScreenItemDataGuiBase >().CheckDataValidity( shopScreenItem ) )
                    {
                        prefab = _ItemPrefabs[j].gameObject;
                    }
                }

                var shopScreenItemGO = OurPrefabUtils.Instatiate( prefab ) as GameObject;
                shopScreenItemButton = shopScreenItemGO.GetComponent< ShopScreenItemButtom >();

                _ItemButtons.Insert( indicatorIndex, shopScreenItemButton );
            }

            // Parenting under the item container happens before Initialize, so item GUI code that
            // looks up its parent ShopScreen, such as the cost indicator setup, can find it.
            shopScreenItemButton.transform.SetParent( _ItemButtonsParent, false );
            shopScreenItemButton.transform.SetSiblingIndex( indicatorIndex );

            shopScreenItemButton.Initialize( shopScreenItem );
        }

        [ContextMenu( "Update Category Button Instances" )]
        protected void UpdateCategoryButtonInstances()
        {
            _CategoryButtons.RemoveAll( i => ( i == null ) );

            for ( int i=0; i<_ShopScreenCategoryButtonsData.Count; i++ )
            {
                if ( _CategoryButtons.Count <= i )
                {
                    var shopScreenCategoryButtonGO = OurPrefabUtils.Instatiate( _CategoryButtonPrefab.gameObject ) as GameObject;
                    var shopScreenCategoryButton   = shopScreenCategoryButtonGO.GetComponent< ShopScreenCategoryButton >();
                    _CategoryButtons.Insert( i, shopScreenCategoryButton );
                }

                var categoryButton = _CategoryButtons[ i ];
                categoryButton.transform.SetParent( _CategoryButtonsParent, false );
                categoryButton.transform.SetSiblingIndex( i );

                categoryButton.Initialize( _ShopScreenCategoryButtonsData[ i ] );
                // Removing before adding keeps a single subscription when this runs again on a
                // button that is already wired.
                categoryButton._OnButtonClicked -= OnCategoryButtonClicked;
                categoryButton._OnButtonClicked += OnCategoryButtonClicked;
            }

            while ( _CategoryButtons.Count > _ShopScreenCategoryButtonsData.Count )
            {
                if ( Application.isPlaying )
                {
                    Destroy( _CategoryButtons.Last().gameObject );
                }
                else
                {
                    DestroyImmediate( _CategoryButtons.Last().gameObject );
                }

                _CategoryButtons.RemoveLast();
            }
        }

        protected override void Awake()
        {
            if ( _Instance == null )
            {
                _Instance = this;
            }
            else
            {
                // A duplicate stops here, so it resolves no components, wires no buttons and
                // builds no pools.
                Debug.LogError( TAG + "Instance already exists on GameObject: " + gameObject.name );
                return;
            }

            // Resolved before the rest of Awake, which uses _CloseScreenButtons and both parent
            // transforms.
            UpdateComponentsWithID();

            base.Awake();

            _CloseScreenButtons.ForEach(
                ( button ) => {
                    button.onClick.AddListener( OnCloseScreenButtonClicked );
            } );

            UpdateItemButtonInstances();

            UpdateCategoryButtonInstances();
        }

        /// <summary>
        /// Rebuilt on every show so the buttons follow the current item data, and the screen always
        /// opens on the Resources category.
        /// </summary>
        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();

            UpdateItemButtonInstances();

            SwitchCategory( ShopItemCategory.Resources );

            UpdateNewItemsCounts();


            // Paired with the unsubscribe in OnBecameInvisible, so purchases only refresh
            // visibility while the screen is shown.
            GameData.Get().PurchaseDataHandler._OnPurchaseExecuted += OnPurchaseExecuted;
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();

            GameData.Get().PurchaseDataHandler._OnPurchaseExecuted -= OnPurchaseExecuted;
        }


        protected void SwitchCategory( ShopItemCategory category )
        {
            _CurrentCategory = category;

            UpdateButtonVisibility();

            // StopMovement zeroes the scroll velocity so leftover inertia does not move the list
            // away from the reset position; 0 is the left end.
            _ScrollRectWithItems.StopMovement();
            _ScrollRectWithItems.horizontalNormalizedPosition = 0f;

            for ( int i=0; i<_CategoryButtons.Count; i++ )
            {
                _CategoryButtons[i].OnSelectedCategory( category );
            }
        }

        protected void UpdateButtonVisibility()
        {
            // A button is active only if its item is in the current category and its data's
            // ShouldHide returns false.
            for ( int i=0; i<_ItemButtons.Count; i++ )
            {
                _ItemButtons[i].gameObject.SetActive( _ItemButtons[i].Data.ItemCategory == _CurrentCategory && ( !_ItemButtons[i].Data.ShouldHide() ) );
            }
        }

        protected void UpdateNewItemsCounts()
        {
            for ( int i=0; i<_CategoryButtons.Count; i++ )
            {
                // Counts, for each category button, the item buttons whose item is new and in that
                // category, including buttons currently hidden by ShouldHide.
                var newItemsCount = _ItemButtons.CalculateCount( ( itemButton ) => ( itemButton.Data.IsItemNew && ( itemButton.Data.ItemCategory == _CategoryButtons[i].ButtonData._Category ) ) );
                _CategoryButtons[i].SetNewItemsCount( newItemsCount );
            }
        }

        private void OnCloseScreenButtonClicked()
        {
            CloseScreen();
        }

        private void OnCategoryButtonClicked( ShopScreenCategoryButton button )
        {
            SwitchCategory( button.ButtonData._Category );
        }

        private void OnPurchaseExecuted()
        {
            // Visibility is recomputed after each purchase without rebuilding the buttons or
            // changing the category.
            UpdateButtonVisibility();
        }
    }
}
