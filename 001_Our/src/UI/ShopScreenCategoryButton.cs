/*
 * One category tab in the shop screen. Initialize sets its icon and whether it can be pressed, and
 * a click raises _OnButtonClicked with the button itself. ShopScreen drives its selected state and
 * new-items badge through two animator bool parameters. Its parts are resolved by ID in Awake, so
 * Initialize must follow Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class ShopScreenCategoryButton : MonoBehaviour
    {
        private const string TAG = "ShopScreenCategoryButton: ";

        private Animator        _Animator;
        private Image           _Image;
        private Text            _NewItemsCountText;

        private Button          _Button;

        private NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Invoked on click with this button; ShopScreen subscribes to it to switch to ButtonData's
        /// category.
        /// </summary>
        public Action< ShopScreenCategoryButton > _OnButtonClicked;

        public Data ButtonData { get; private set; }

        [Serializable]
        public class Data
        {
            public ShopItemCategory _Category;
            public Sprite           _Sprite;

            public bool _Enabled = true;
        }

        [Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty  _Selected    = new GUIAnimatorBoolProperty( "selected" );
            public GUIAnimatorBoolProperty  _HasNewItems = new GUIAnimatorBoolProperty( "has_new_items" );

            protected override void RegisterProperties()
            {
                AddProperty( _Selected );
                AddProperty( _HasNewItems );
            }
        }

        [SerializeField, RequiredComponentID( typeof( Animator ), true )]
        protected string _AnimatorComponentID = "animator";
        [SerializeField, RequiredComponentID( typeof( Image ), true )]
        protected string _ImageComponentID = "image";
        [SerializeField, RequiredComponentID( typeof( Text ), true )]
        protected string _NewItemsCountTextComponentID = "new_items_count_text";
        [SerializeField, RequiredComponentID( typeof( Button ), true )]
        protected string _ButtonComponentID = "button";

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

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
            _Animator           = NewComponentsWithID.GetRegisteredComponent< Animator >( _AnimatorComponentID );
            _Image              = NewComponentsWithID.GetRegisteredComponent< Image >( _ImageComponentID );
            _NewItemsCountText  = NewComponentsWithID.GetRegisteredComponent< Text >( _NewItemsCountTextComponentID );
            _Button             = NewComponentsWithID.GetRegisteredComponent< Button >( _ButtonComponentID );
        }

        public void Initialize( Data buttonData )
        {
            ButtonData = buttonData;

            _Image.sprite = ButtonData._Sprite;
            _Button.interactable = ButtonData._Enabled;
        }

        public void SetSelected( bool selected )
        {
            // A disabled category never changes its selected state, so it never shows as selected.
            if ( ButtonData._Enabled )
            {
                _AnimatorController._Selected.SetValue( selected );
            }
        }

        public void OnSelectedCategory( ShopItemCategory category )
        {
            SetSelected( category == ButtonData._Category );
        }

        public void SetNewItemsCount( int newItemsCount )
        {
            // Example: 3 shows "3" and sets has_new_items true; 0 shows "0" and sets it false.
            _NewItemsCountText.text = newItemsCount.ToString();
            _AnimatorController._HasNewItems.SetValue( ( newItemsCount != 0 ) );
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            // Binds the animator properties after the Animator has been resolved above.
            _AnimatorController.Initialize( _Animator );

            _Button.onClick.AddListener( OnButtonClicked );
        }

        private void OnButtonClicked()
        {
            if ( _OnButtonClicked != null )
            {
                _OnButtonClicked( this );
            }
        }
    }
}
