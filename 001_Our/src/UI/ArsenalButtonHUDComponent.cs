/*
 * Turns pointer input on an arsenal button into either a tap or an upward pickup drag. Down
 * records the start point, and each drag or up event recomputes the drag vector from it. A drag
 * counts as a tap while its squared length, divided by App's approximate screen size, stays under
 * a threshold set in Start. Once past that threshold, AllowCameraDragProcessing decides just once
 * per press whether the gesture is a pickup, meaning it points within about 25.8 degrees of
 * straight up. It then lets the camera drag or blocks it. OnDrag and OnPointerUp turn that
 * decision into the public callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;


namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ))]
    [RequireComponent( typeof( DummyUIComponent ))]
    public class ArsenalButtonHUDComponent : MonoBehaviour
        , IPointerDownHandler
        , IDragHandler
        , IInitializePotentialDragHandler
        , IPointerUpHandler
        , ICameraDragComponentInterface
    {
        /// <summary>
        /// Each public callback starts as a shared no-op delegate, so it can be called without a
        /// null check; the fields must stay non-null.
        /// </summary>
        private static readonly ButtonCallback OnButtonDown_NullCallback = delegate { };
        private static readonly ButtonCallback OnButtonUp_NullCallback = delegate { };
        private static readonly ButtonCallback OnButtonDrag_NullCallback = delegate { };
        private static readonly ButtonCallback OnButtonClick_NullCallback = delegate { };
        private static readonly OnPickupGestureDelegate OnPickupGestureSucceeded_NullCallback = delegate { };
        private static readonly OnPickupGestureDelegate OnPickupGestureFailed_NullCallback = delegate { };
        private static readonly OnPickupGestureProgressDelegate OnPickupGestureProgress_NullCallback = delegate{};
        private static readonly ButtonCallback OnArsenalDragStart_NullCallback = delegate { };
        private static readonly ButtonCallback OnArsenalDragStop_NullCallback = delegate { };

        private const string TAG ="ArsenalButtonHUDComponent: ";

        /// <summary>
        /// Sticky results for the current press, cleared only in OnPointerDown.
        /// </summary>
        private bool                    _PickupGestureFailed;
        private bool                    _PickupGestureSucceeded;
        /// <summary>
        /// True from the first drag after a successful pickup until pointer up; while set,
        /// IsTapOnly is always false.
        /// </summary>
        private bool                    _IsDragging;

        public delegate void ButtonCallback( PointerEventData data );
        public delegate void OnPickupGestureDelegate();
        public delegate void OnPickupGestureProgressDelegate( float progress );

        public ButtonCallback OnButtonUp     = OnButtonUp_NullCallback;
        public ButtonCallback OnButtonDown   = OnButtonDown_NullCallback;
        public ButtonCallback OnButtonDrag   = OnButtonDrag_NullCallback;
        public ButtonCallback OnButtonClick  = OnButtonClick_NullCallback;

        public OnPickupGestureDelegate OnPickupGestureSucceeded = OnPickupGestureSucceeded_NullCallback;
        public OnPickupGestureDelegate OnPickupGestureFailed = OnPickupGestureFailed_NullCallback;
        public OnPickupGestureProgressDelegate OnPickupGestureProgress = OnPickupGestureProgress_NullCallback;

        public ButtonCallback OnArsenalDragStart = OnArsenalDragStart_NullCallback;
        public ButtonCallback OnArsenalDragStop = OnArsenalDragStop_NullCallback;

        /// <summary>
        /// This initial value is replaced in Start.
        /// </summary>
        protected float                 _MaxSqrDragSizeForTap = 300.0f; // in the screen space 'coordinates'
        private float                   _DragVecSqrMagnitude; // computed in 'pixels'

        private Vector2 _StartTouchPos = Vector2.zero;
        private Vector2 _CurrentTochPos = Vector2.zero;
        private Vector2 _DragDir = Vector2.zero;
        private Vector2 _DragVec = Vector2.zero;

        [RequiredComponentID( typeof( RectTransform ) )]
        [SerializeField] private string _WrongPlacementWarningID = "wrong_placement_warning";

        [SerializeField]
        [RequiredComponentID( typeof( RectTransform ) )]
        private string _DeleteButtonVisualID = "delete_button_visual";


        [RequiredComponentID( typeof( RectTransform ))]
        [SerializeField] private string _NoEnergyWarningID = "no_energy_warning";


        private void Start()
        {
            // Scales the event system's pixel drag threshold to a third and squares it, so it can
            // be compared with a squared distance. For example, a threshold of 10 gives 3.33, then
            // about 11.1.
            _MaxSqrDragSizeForTap = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold * 0.333f;
            _MaxSqrDragSizeForTap *= _MaxSqrDragSizeForTap;
            // The wrong-placement warning starts hidden.
            HideDeleteWarning();
        }

        /// <summary>
        /// Called from outside to ask whether camera dragging may proceed. A decision already made
        /// is returned again. A drag that is still within tap range stays Indecisive. Otherwise the
        /// normalized drag direction is compared with up: a dot product under 0.9 (more than about
        /// 25.8 degrees off vertical) fails the pickup and raises OnPickupGestureFailed. Anything
        /// else succeeds.
        /// </summary>
        public int AllowCameraDragProcessing()
        {
            if( _PickupGestureSucceeded )
            {
                return ( int )AllowCameraDragProcessingStates.Allow;
            }   
            else if ( _PickupGestureFailed )
            {    
                return ( int )AllowCameraDragProcessingStates.Disallow;
            }
            else if ( IsTapOnly() )
            {   
                return ( int )AllowCameraDragProcessingStates.Indecisive;
            }
            else if( Vector2.Dot( _DragDir, Vector2.up ) < 0.9f )
            {
                OnPickupGestureFailed();
                _PickupGestureFailed = true;
                return ( int )AllowCameraDragProcessingStates.Disallow;
            }
            // Only this path sets success; OnDrag then starts the arsenal drag on the next drag
            // event.
            _PickupGestureSucceeded = true;
            return ( int )AllowCameraDragProcessingStates.Allow;
        }

        private void UpdateDragVec()
        {
            // The vector runs from the press point to the latest pointer position. Its squared
            // length feeds IsTapOnly and its direction feeds AllowCameraDragProcessing.
            _DragVec = _CurrentTochPos - _StartTouchPos;
            _DragDir = _DragVec.normalized;
            _DragVecSqrMagnitude = _DragVec.SqrMagnitude();
        }

        public void OnInitializePotentialDrag( PointerEventData data )
        {
            // Without this, Unity waits for the pixel drag threshold before it sends OnDrag, so
            // small early movements would never reach this component.
            data.useDragThreshold = false; // if we dont disable this, dragging wont work UNLESS using unity screensize 1:1 for testing
        }

        public void OnDrag( PointerEventData data )
        {
            _CurrentTochPos = data.position;
            UpdateDragVec();

            // The arsenal drag begins only after AllowCameraDragProcessing has marked the pickup
            // as succeeded and the movement is past tap range. _IsDragging makes sure
            // OnArsenalDragStart fires once per press.
            if( IsTapOnly() == false && _IsDragging == false && _PickupGestureSucceeded )
            {
                OnPickupGestureSucceeded();
                _IsDragging = true;
                OnArsenalDragStart( data );
            }
            else if( _PickupGestureFailed == false && _PickupGestureSucceeded == false )
            {
                // While the gesture is undecided, progress counts only upward movement. It uses
                // the same normalized squared distance as IsTapOnly and reaches 1 exactly at the
                // tap threshold. For example, a threshold of 11.1 and a normalized squared
                // distance of 5.5 give about 0.5.
                float yConstrainedVector = Mathf.Max( _DragVec.y, 0.0f );
                float persentalizedDistance = yConstrainedVector * yConstrainedVector / App.Get().AproximatedScreenSize;
                OnPickupGestureProgress( Mathf.Min( persentalizedDistance / _MaxSqrDragSizeForTap, 1.0f ) );
            }

            // OnButtonDrag is raised on every drag event, whatever the gesture state.
            OnButtonDrag( data );
        }


        public void OnPointerDown( PointerEventData data )
        {
            // A new press clears the previous gesture decision.
            _PickupGestureFailed = false;
            _PickupGestureSucceeded = false;

            _CurrentTochPos = data.position;
            // Start and current positions are set to the same point, so the drag vector begins at
            // zero and the press reads as a tap.
            _StartTouchPos = _CurrentTochPos;
            UpdateDragVec();
           
            OnButtonDown( data );
        }

 
        public void OnPointerUp( PointerEventData data )
        {
            _CurrentTochPos = data.position;
            UpdateDragVec();
            // A release within tap range counts as a click. OnArsenalDragStop is raised before
            // OnButtonClick here.
            if( IsTapOnly() )
            {
                // click
                OnArsenalDragStop( data );
                OnButtonClick( data );
            }
            else
            {
                OnButtonUp( data );
                if( _IsDragging )
                {
                    OnArsenalDragStop( data );
                    _IsDragging = false;
                }
                else
                {
                    // A release past tap range that never turned into an arsenal drag is reported
                    // as a failed pickup.
                    OnPickupGestureFailed();
                }
            }    
        }

        private bool IsTapOnly()
        {
            if( _IsDragging )
            {
                return false;
            }

            // Divides the squared pixel distance by App's approximate screen size, so the tap
            // range scales with the screen rather than using raw pixels.
            float dragRange = _DragVecSqrMagnitude / App.Get().AproximatedScreenSize;

            if( dragRange < _MaxSqrDragSizeForTap )
            {
                return true;
            }
            return false;
        }

        public void ShowNoEnegyWarning()
        {
            // Each Show/Hide pair looks up its registered RectTransform by ID on every call and
            // only toggles that object's active state.
            RectTransform nCachedNoEnergyRectTRansform = this.GetRegisteredComponent<RectTransform>( _NoEnergyWarningID );
            nCachedNoEnergyRectTRansform.gameObject.SetActive( true );
        }
         
        public void HideNoEnegyWarning()
        {
            RectTransform nCachedNoEnergyRectTRansform = this.GetRegisteredComponent<RectTransform>( _NoEnergyWarningID );
            nCachedNoEnergyRectTRansform.gameObject.SetActive( false );
        }

        public void ShowDeleteButton()
        {
            RectTransform tr = this.GetRegisteredComponent<RectTransform>( _DeleteButtonVisualID );
            tr.gameObject.SetActive( true );
        }

        public void HideDeleteButton()
        {
            RectTransform tr = this.GetRegisteredComponent<RectTransform>( _DeleteButtonVisualID );
            tr.gameObject.SetActive( false );
        }

        public void ShowDeleteWarning()
        {
            RectTransform wrongPlacementWarningIcon = this.GetRegisteredComponent<RectTransform>( _WrongPlacementWarningID );
            wrongPlacementWarningIcon.gameObject.SetActive( true );
        }

        public void HideDeleteWarning()
        {
            RectTransform wrongPlacementWarningIcon = this.GetRegisteredComponent<RectTransform>( _WrongPlacementWarningID );
            wrongPlacementWarningIcon.gameObject.SetActive( false );
        }

    }
}
