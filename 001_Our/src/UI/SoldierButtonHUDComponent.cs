/*
 * Forwards pointer down, drag and up on a soldier button to three public delegate fields. Each
 * field starts as a shared no-op delegate, so events nobody has subscribed to are ignored without
 * null checks. The data is passed on unchanged, and the component keeps no state of its own.
 * Subscribers must keep the fields non-null, because each handler calls its field directly.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
namespace Our.UI
{
    /// <summary>
    /// DummyUIComponent is required on the same GameObject, so Unity adds one whenever this
    /// component is added.
    /// </summary>
    [RequireComponent( typeof( DummyUIComponent ) )]
    public class SoldierButtonHUDComponent : MonoBehaviour
        , IPointerDownHandler
        , IDragHandler
        , IPointerUpHandler
    {
        private const string TAG = "SoldierButtonHUDComponent: ";

        private static readonly SoldierHUDCallback OnSoldierPointerDown_NullCallback = delegate { };
        private static readonly SoldierHUDCallback OnSoldierPointerUp_NullCallback = delegate { };
        private static readonly SoldierHUDCallback OnSoldierDrag_NullCallback = delegate { };
        public delegate void SoldierHUDCallback ( PointerEventData data );

        public SoldierHUDCallback OnSoldierPointerUp      = OnSoldierPointerUp_NullCallback;
        public SoldierHUDCallback OnSoldierPointerDown    = OnSoldierPointerDown_NullCallback;
        public SoldierHUDCallback OnSoldierDrag    = OnSoldierDrag_NullCallback;

        public void OnDrag( PointerEventData data )
        {
            OnSoldierDrag( data );
        }

        public void OnPointerDown( PointerEventData data )
        {
            OnSoldierPointerDown( data );
        }
        
        public void OnPointerUp( PointerEventData data )
        {
            OnSoldierPointerUp( data );
        }
    }
}
