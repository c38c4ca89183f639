/*
 * Forwards pointer down, drag and up on a UI graphic to three public delegate fields. Each field
 * starts as a shared no-op, so an unassigned event does nothing. The handlers are virtual so that
 * subclasses can change the forwarding.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
namespace Our.UI
{
    /// <summary>
    /// A Graphic is required because UI raycasts hit graphics, and these pointer handlers need such
    /// a hit to be called.
    /// </summary>
    [RequireComponent( typeof( Graphic ) )]
    public class ButtonCallbackHUDComponent : MonoBehaviour
        , IPointerDownHandler //optional callbacks
        , IDragHandler
        , IPointerUpHandler
    {
        private static readonly Callback OnButtonUp_NullCallback = delegate { };
        private static readonly Callback OnButtonDown_NullCallback = delegate { };
        private static readonly Callback OnButtonDrag_NullCallback = delegate { };
        private const string TAG ="ButtonCallbackHUDComponent: ";

        /// <summary>
        /// Each callback receives Unity's pointer event data unchanged.
        /// </summary>
        public delegate void Callback ( PointerEventData data );

        public Callback OnButtonUp      = OnButtonUp_NullCallback;
        public Callback OnButtonDown    = OnButtonDown_NullCallback;
        public Callback OnButtonDrag    = OnButtonDrag_NullCallback;

        public virtual void OnDrag( PointerEventData data )
        {
            OnButtonDrag( data );
        }

        public virtual void OnPointerDown( PointerEventData data )
        {
            OnButtonDown( data );
        }


        public virtual void OnPointerUp( PointerEventData data )
        {
            OnButtonUp( data );
        }

    }
}
