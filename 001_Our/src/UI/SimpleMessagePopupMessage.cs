/*
 * Displays one message line in SimpleMessagePopup. Open activates it, sets the Animator's
 * is_warning flag and the text, and snaps it to y 0. Afterwards Update springs its anchored y
 * toward _DestinationPositionY, which the popup sets when restacking. CloseMessage deactivates the
 * object and notifies the _OnClosed subscriber, so the popup can pool it.
 */
using UnityEngine;
using UnityEngine.UI;
using Our;
using UnityEngine.EventSystems;

namespace Our.UI {
	[RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class SimpleMessagePopupMessage : MonoBehaviour {
		private const string TAG = "SimpleMessagePopupMessage: ";

	//
	// Serializable data.

		[SerializeField]
		[RequiredComponentID( typeof( Animator ), isOptional : true )]
		private string _AnimatorComponentID = "animator";

		[SerializeField]
		[RequiredComponentID( typeof( Text ), isOptional : true )]
		private string _MessageTextComponentID = "message_text";

		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		[SerializeField]
		private float _PositionAnimSpringStrength = 12.0f;

	//
	// Private data.

		private Animator _Animator;
		private Text _MessageText;
		private NewRequiredComponentsWithID _NewComponentsWithID;
		public OnClosedDelegate _OnClosed;

		/// <summary>
		/// Target anchored y in the parent, written by SimpleMessagePopup; Update moves toward it.
		/// </summary>
		public float _DestinationPositionY;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if ( _NewComponentsWithID == null ) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID() {
			_Animator    = NewComponentsWithID.GetRegisteredComponent<Animator>( _AnimatorComponentID );
			_MessageText = NewComponentsWithID.GetRegisteredComponent<Text>    ( _MessageTextComponentID );
		}

		public void Open( string message, SimpleMessagePopup.MessageType messageType ) {
			gameObject.SetActive( true );
		 	_AnimatorController._IsWarning.SetValue( messageType == SimpleMessagePopup.MessageType.Warning );
			_MessageText.text = message;

			_DestinationPositionY = 0;
			// Snapping to 0 makes a reused message appear in the bottom slot instead of sliding
			// from its old spot.
			FastForwardMove();
		}

		public void CloseMessage() {
			// Deactivated before the callback, so the popup receives an inactive object it can
			// pool or destroy.
			gameObject.SetActive( false );

			if ( _OnClosed != null ) {
				_OnClosed( this );
			}
		}

	#region Animator methods
		public void Animator_CloseMessage() {
			CloseMessage();
		}
	#endregion

		public void FastForwardMove() {
			RectTransform rectTrans = transform.GetRectTransform();
			Vector2 anchoredPos = rectTrans.anchoredPosition;
			anchoredPos.y = _DestinationPositionY;
			rectTrans.anchoredPosition = anchoredPos;
		}

	#region Monobehaviour

		protected void Awake() {
			UpdateComponentsWithID();
			// Components are resolved first, so the controller gets the registered Animator.
			_AnimatorController.Initialize( _Animator );
		}

		protected void Update() {
			RectTransform rectTrans = transform.GetRectTransform  ();
			Vector2 anchoredPos  = rectTrans.anchoredPosition;
			// Once the position is approximately at the target, no more writes happen.
			if ( !Mathf.Approximately( _DestinationPositionY, anchoredPos.y ) ) {
				anchoredPos.y = MathUtils.SpringLerp( anchoredPos.y, _DestinationPositionY, _PositionAnimSpringStrength, Time.deltaTime );
				rectTrans.anchoredPosition = anchoredPos;
			}
		}
	#endregion

		/// <summary>
		/// Serialised with the component; registers the is_warning bool as its only property.
		/// </summary>
		[System.Serializable]
		private class AnimatorController : GUIAnimatorControllerBase {
			public GUIAnimatorBoolProperty _IsWarning = new GUIAnimatorBoolProperty( "is_warning" );

			protected override void RegisterProperties() {
				AddProperty( _IsWarning );
			}
		}
		/// <summary>
		/// Signature of the _OnClosed callback, which receives the closing message.
		/// </summary>
		public delegate void OnClosedDelegate( SimpleMessagePopupMessage message );
	}
}
