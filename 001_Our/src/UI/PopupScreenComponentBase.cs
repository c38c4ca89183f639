/*
 * A popup that lives inside a parent dynamic screen and keeps its own open/closed state in a
 * separate visibility state machine. OpenPopup and ClosePopup drive that machine. Its open, close
 * and visibility callbacks are forwarded to the inherited screen event delegates, so listeners of
 * those delegates receive popup events. The parent screen's closing and closed notifications can
 * also close the popup, when the serialized configuration asks for it. Awake must wire the
 * callbacks and initialize the machine before Start disables the object if the popup is closed.
 */
using UnityEngine;
using Our;

namespace Our.UI
{
    [RequireComponent (typeof (NewRequiredComponentsWithID))]
    public class PopupScreenComponentBase : DynamicScreenComponentBase
    {
        private const string TAG = "PopupScreenComponentBase: ";

        [System.Serializable] 
        public class PopupScreenComponentConfiguration
        {
            /// <summary>
            /// When true, the popup closes with animation as the parent starts closing, and without
            /// animation once the parent has closed.
            /// </summary>
            [SerializeField] public bool _ClosePopupOnParentClose;
        }

        private NewRequiredComponentsWithID _NewComponentsWithID;
    
        [SerializeField] private PopupScreenComponentConfiguration _PopupScreenComponentConfiguration = new PopupScreenComponentConfiguration();
    
        /// <summary>
        /// Holds the popup's own visibility state, independent of the parent screen's state.
        /// </summary>
        private UIVisibilityStateMachine _PopupStateMachine = new UIVisibilityStateMachine();

        /// <summary>
        /// Reports the popup state machine, not the parent screen.
        /// </summary>
        public bool IsOpenedOrOpening
        {
            get
            {
                return _PopupStateMachine.IsOpenedOrOpening;
            }
        }

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        public void OpenPopup(bool canAnimateTransition)
        {
            _PopupStateMachine.OpenUi(canAnimateTransition);
        }

        /// <summary>
        /// The parameterless overloads always animate the transition.
        /// </summary>
        public void OpenPopup()
        {
            OpenPopup(canAnimateTransition:true);
        }

        public void ClosePopup(bool canAnimateTransition)
        {
            _PopupStateMachine.CloseUi(canAnimateTransition);
        }

        public void ClosePopup()
        {
            ClosePopup(canAnimateTransition:true);
        }

        protected override void OnScreenOpened()
        {
        
        }

        protected override void OnScreenOpening()
        {
        
        }

        protected override void OnScreenClosed()
        {
            // Closing here happens without animation, because the parent is already gone. The
            // IsOpenedOrOpening check avoids a redundant close when the closing handler has
            // already run.
            if (_PopupScreenComponentConfiguration._ClosePopupOnParentClose && _PopupStateMachine.IsOpenedOrOpening)
            {
                ClosePopup(canAnimateTransition:false);
            }
        }

        protected override void OnScreenClosing()
        {
            // Starts an animated close while the parent is still animating out. This only happens
            // if the popup is still open or opening.
            if (_PopupScreenComponentConfiguration._ClosePopupOnParentClose && _PopupStateMachine.IsOpenedOrOpening)
            {
                ClosePopup();
            }
        }

        protected override void OnScreenBecameVisible()
        {
        
        }

        protected override void OnScreenBecameInvisible()
        {
        
        }

        /// <summary>
        /// These six handlers relay popup state changes through the inherited screen delegates.
        /// Each one checks for null, so nothing is invoked when no listener is registered.
        /// </summary>
        protected void OnPopupOpened()
        {
            if (_OnScreenOpened != null)
            {
                _OnScreenOpened();
            }
        }
    
        protected void OnPopupOpening()
        {
            if (_OnScreenOpening != null)
            {
                _OnScreenOpening();
            }
        }
    
        protected void OnPopupClosed()
        {
            if (_OnScreenClosed != null)
            {
                _OnScreenClosed();
            }
        }
    
        protected void OnPopupClosing()
        {
            if (_OnScreenClosing != null)
            {
                _OnScreenClosing();
            }
        }
    
        protected void OnPopupBecameVisible()
        {
            if (_OnScreenBecameVisible != null)
            {
                _OnScreenBecameVisible();
            }
        }
    
        protected void OnPopupBecameInvisible()
        {
            if (_OnScreenBecameInvisible != null)
            {
                _OnScreenBecameInvisible();
            }
        }

        protected void Awake()
        {
            base.Awake();
            // The handlers are assigned before Initialize, so the machine has all six callbacks
            // from the moment it is set up.
            _PopupStateMachine._OnUiOpened = OnPopupOpened;
            _PopupStateMachine._OnUiOpening = OnPopupOpening;
            _PopupStateMachine._OnUiClosed = OnPopupClosed;
            _PopupStateMachine._OnUiClosing = OnPopupClosing;
            _PopupStateMachine._OnUiBecameVisible = OnPopupBecameVisible;
            _PopupStateMachine._OnUiBecameInvisible = OnPopupBecameInvisible;
            _PopupStateMachine.Initialize(this);
        }

        protected void Start()
        {
            base.Start();
            // This runs after Awake has initialized the machine. A popup that starts closed is
            // disabled here.
            _PopupStateMachine.DisableIfClosed();
        }
    }
}
