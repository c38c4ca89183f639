/*
 * Shows the set localised message as a warning in the SimpleMessagePopup whenever the attached
 * Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.UI;

namespace Our.UI {
	[RequireComponent( typeof( Button ) )]
	public class SimpleWarningMessageButton : MonoBehaviour {
		private const string TAG = "SimpleWarningMessageButton: ";

	//
	// Serializable data.

		[SerializeField]
		private LocalisedString _Message = new LocalisedString();

	#region Monobehaviour

		protected void Awake() {
			Button button = GetComponent<Button>();
			button.onClick.AddListener( OnButtonClicked );
		}
	#endregion

		private void OnButtonClicked() {
			// The LocalisedString is passed where ShowWarning expects a string, so it converts
			// implicitly.
			SimpleMessagePopup.Get().ShowWarning( _Message );
		}
	}
}
