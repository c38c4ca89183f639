/*
 * Shows short messages stacked in a popup screen, with a single instance reached through Get.
 * ShowMessage opens the screen if needed, reuses a pooled message object or creates one, and
 * restacks every open message so the newest sits at the bottom. Closed messages report back
 * through their _OnClosed callback. They then go to the pool up to _MessagePoolMaxSize or are
 * destroyed, and the screen closes when none remain. While visible, the popup also closes every
 * message when another screen opens, except for a few ignored ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Our.UI;
using Our;

namespace Our.UI {
	[RequireComponent( typeof( NewRequiredComponentsWithID ) )]
	public class SimpleMessagePopup : BaseUnityUIScreen {
		private const string TAG = "SimpleMessagePopup: ";

		static private SimpleMessagePopup _Instance;

	//
	// Serializable data.

		[SerializeField]
		[RequiredComponentID( typeof( Transform ), isOptional : true )]
		private string _MessagesParentComponentID = "messages_parent";

		[SerializeField]
		private SimpleMessagePopupMessage _MessagePrefab;

		[SerializeField]
		private int _MaxOpenedMessages = 10;

		[SerializeField]
		private int _MessagePoolMaxSize = 5;

	//
	// Private data.
		private Transform _MessagesParent;
		NewRequiredComponentsWithID _NewComponentsWithID;
		List<SimpleMessagePopupMessage> _OpenedMessages = new List<SimpleMessagePopupMessage>();
		List<SimpleMessagePopupMessage> _MessagePool    = new List<SimpleMessagePopupMessage>();

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if ( _NewComponentsWithID == null ) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID() {
			_MessagesParent = NewComponentsWithID.GetRegisteredComponent<Transform>( _MessagesParentComponentID );
		}

		static public SimpleMessagePopup Get() {
			return _Instance;
		}

		public void ShowWarning( string message ) {
			ShowMessage( message, MessageType.Warning );
		}

		public void ShowMessage( string message, MessageType messageType ) {
			if ( !IsOpenedOrOpening ) {
				OpenScreen();
			}

			// The cap is checked before adding. With the default of 10 the eleventh message is
			// allowed, and the twelfth call first closes the oldest, so up to 11 stay open.
			if ( _OpenedMessages.Count > 0 && _OpenedMessages.Count > _MaxOpenedMessages ) {
				// Closing calls back into OnMessageClosed, which removes it from the list and may
				// pool it for reuse just below.
				_OpenedMessages[ 0 ].CloseMessage();
			}

			SimpleMessagePopupMessage msg;
			if ( _MessagePool.Count > 0 ) {
				msg = _MessagePool.Last();
				_MessagePool.RemoveLast();
			} else {
				GameObject msgGO = GameObject.Instantiate( _MessagePrefab.gameObject ) as GameObject;
				msgGO.transform.SetParent( _MessagesParent, false );
				msgGO.transform.SetAsLastSibling();
				msg = msgGO.GetComponent<SimpleMessagePopupMessage>();
				// Subscribed only on creation; pooled objects keep this handler, so reuse never
				// adds a second one.
				msg._OnClosed += OnMessageClosed;
			}
			msg.transform.SetAsLastSibling();

			msg.Open( message, messageType );

			_OpenedMessages.AddWithoutDuplicate( msg );

			UpdateMessageDestinationPosition();
		}

	#region Monobehaviour

		protected override void Awake() {
			if ( _Instance == null ) {
				_Instance = this;
			} else {
				Debug.LogError( TAG + "Instance already exists on GameObject: " + gameObject.name );
				// A duplicate returns before resolving its components and before base.Awake.
				return;
			}

			UpdateComponentsWithID();

			base.Awake();
		}

		protected override void OnBecameVisible() {
			base.OnBecameVisible();

			ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
		}

		protected override void OnBecameInvisible() {
			base.OnBecameInvisible();

			ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;
		}
	#endregion

		private void UpdateMessageDestinationPosition() {
			float height = _MessagePrefab.transform.GetRectTransform().rect.height;
			int messageCount = _OpenedMessages.Count;
			for ( int i = 0; i < messageCount; i++ ) {
				// Example with height 50 and three messages: the oldest gets 100, the next 50, the
				// newest 0.
				_OpenedMessages[ i ]._DestinationPositionY = (messageCount - i - 1) * height;
			}
		}

	#region Callbacks

		private void OnMessageClosed( SimpleMessagePopupMessage message ) {
			// Remove returns true while a null entry exists, so this loop clears all of them.
			while ( _OpenedMessages.Remove( null ) ) { }
			_OpenedMessages.Remove( message );

			if ( _MessagePool.Count < _MessagePoolMaxSize ) {
				_MessagePool.AddWithoutDuplicate( message );
			} else {
				GameObject.Destroy( message.gameObject );
			}

			if ( _OpenedMessages.IsEmptyOrNull() ) {
				CloseScreen();
			}
		}

		private bool IsIgnoredScreenForAutoClose( ScreenBase screen ) {
			return	screen == this ||
					screen is GainedCurrencyAnimScreen ||
					screen is MilitaryBaseBuildingActions; 
		}

		private void OnAnyScreenOpened( ScreenBase screen ) {
			if ( IsOpenedOrOpening && !IsIgnoredScreenForAutoClose( screen ) ) {
				// A copy is iterated because each CloseMessage removes its entry from
				// _OpenedMessages, and closing the last one also closes the screen.
				foreach ( var msg in new List<SimpleMessagePopupMessage>( _OpenedMessages ) ) {
					msg.CloseMessage();
				}
			}
		}
	#endregion

		public enum MessageType {
			Warning
		}
	}
}
