/*
 * A screen where the player enters a name, checked by an optional profanity filter before it is
 * saved through PlayerDataHandler. On each open it localizes the header once, binds the OK button,
 * and hooks the input field so that edits clear the warning. It also fills the field with the
 * current name and finds an IProfanityCheck among its children. Closing undoes the bindings and
 * hides the warning. Pressing OK either shows the invalid-name warning and keeps the screen open,
 * or stores the name and closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {
	/// <summary>
	/// Write your name screen.
	/// </summary>
	[RequireComponent(  typeof(NewRequiredComponentsWithID) )]
	public class WriteYourNameScreen : BaseUnityUIScreen {
		private const string TAG = "WriteYourNameScreen: ";
		private IProfanityCheck _ProfanityCheck;
		/// <summary>
		/// Stops LocalizeText from running again on later opens, when the header would already hold
		/// the translated string instead of its key.
		/// </summary>
		private bool _HeaderLocalized;
		[SerializeField]
		[RequiredComponentID(  typeof( Button ) )]
		protected string _OKButtonID = "ok_button";
		[SerializeField]
		[RequiredComponentID(  typeof( InputField ) )]
		protected string _InputFieldID = "input_field";
		[RequiredComponentID(  typeof( Text ) )]
		[SerializeField]
		protected string _HeaderLabel = "header_label";
		[RequiredComponentID(  typeof( RectTransform ) )]
		[SerializeField]
		protected string _InvalidNameWarningObjectID = "invalid_name_warning";

		public static RuntimeScreenReference<WriteYourNameScreen> Get() {
			return RuntimeScreenReference<WriteYourNameScreen>.DefaultId();
		}

		protected override void OpenScreenInternal() {
			base.OpenScreenInternal();

			if ( !this._HeaderLocalized ) {
				this.LocalizeText( this._HeaderLabel );
				this._HeaderLocalized = true;
			}

			this.BindButton( this._OKButtonID, this.OnOKButtonClicked );

			var inputField = NewRequiredComponentsWithID.GetRegisteredComponent<InputField>( this, this._InputFieldID );
			inputField.onValueChanged.AddListener( this.OnInputTextChanged );
			inputField.text = GameData.Get().PlayerDataHandler.GetUserName();

			this.ShowNameNotValidWarning( false );
			// Looked up on every open; with no IProfanityCheck in the children, ValidateUserName
			// accepts any name, an empty one included.
			this._ProfanityCheck = this.GetComponentInChildren<IProfanityCheck>();
		}

		protected override void CloseScreenInternal() {
			this.UnBindButton( this._OKButtonID );

			var inputField = NewRequiredComponentsWithID.GetRegisteredComponent<InputField>( this, this._InputFieldID );
			// RemoveAllListeners removes every listener added in code, not only
			// OnInputTextChanged.
			inputField.onValueChanged.RemoveAllListeners();

			this.ShowNameNotValidWarning( false );

			// The base close runs last, after the OK button and input field have been unbound.
			base.CloseScreenInternal();
		}

		private void OnInputTextChanged( string text ) {
			this.ShowNameNotValidWarning( false );
		}

		private void LocalizeText( string textComponentID ) {
			var textComponent = NewRequiredComponentsWithID.GetRegisteredComponent<Text>( this, textComponentID );
			// The text set in the scene is used as the localization key and is overwritten with
			// the result.
			textComponent.text = Localisation.Get().GetString( textComponent.text );
		}

		private string GetNewUserName() {
			var inputField = NewRequiredComponentsWithID.GetRegisteredComponent<InputField>( this, this._InputFieldID );
			return inputField.text;
		}

		private void ShowNameNotValidWarning( bool show ) {
			var warningObject = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>( this, this._InvalidNameWarningObjectID );
			warningObject.gameObject.SetActive( show );
		}

		private void OnOKButtonClicked() {
			var newName = this.GetNewUserName();

			// On a rejected name the screen stays open with the warning shown until the next edit
			// clears it.
			if ( !this.ValidateUserName( newName ) ) {
				this.ShowNameNotValidWarning( true );
				return;
			}
			this.ShowNameNotValidWarning( false );

			GameData.Get().PlayerDataHandler.SetUserName( newName );

			this.CloseScreen();
		}

		private bool ValidateUserName( string name ) {
			// A missing filter counts as valid, so the name is saved unchecked.
			return this._ProfanityCheck == null || this._ProfanityCheck.IsStringValid( name );
		}
	}
}
