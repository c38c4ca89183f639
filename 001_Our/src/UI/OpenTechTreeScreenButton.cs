/*
 * Wires a button, looked up in the NewRequiredComponentsWithID registry by a serialized ID during
 * Awake, so that clicking it opens the tech tree screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {
	/// <summary>
	/// Tech Tree screen button.
	/// </summary>
	public class OpenTechTreeScreenButton : MonoBehaviour {
		private const string TAG = "OpenTechTreeScreenButton: ";
		private const bool CheckForErrors = true;
		private Button _OpenTechTreeScreenButton;
		private NewRequiredComponentsWithID _NewComponentsWithID;
		[RequiredComponentID(  typeof( Button ), true )]
		[SerializeField]
		protected string _OpenTechTreeScreenButtonComponentID = "open_tech_tree_screen_button";

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				// Resolved on first access and cached, so Awake can use it before any other setup.
				if (_NewComponentsWithID == null) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID() {
			_OpenTechTreeScreenButton = this.NewComponentsWithID.GetRegisteredComponent<Button>( this._OpenTechTreeScreenButtonComponentID );
		}

		protected void Awake() {
			this.UpdateComponentsWithID();

			this._OpenTechTreeScreenButton.onClick.AddListener( this.OnOpenTechTreeScreenButtonClicked );
		}

		private void OnOpenTechTreeScreenButtonClicked() {
			var techTree = TechTreeScreen.Get();
			// Clicks while the screen is already loaded and open or opening are ignored, so only
			// one open request runs.
			if ( !techTree.IsLoadedAndOpenedOrOpening() ) {
				TechTreeScreen.Get().OpenScreenAsync();
			}
		}
	}
}
