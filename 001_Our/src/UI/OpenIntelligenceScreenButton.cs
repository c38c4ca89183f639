/*
 * Opens the intelligence screen when a button is clicked, but only for a signed-in cloud user. In
 * Awake, the button is looked up by its registered component ID and the click handler is attached.
 * On a click, the handler checks authentication first. A signed-in user gets the screen opened
 * unless it is already open or opening. Otherwise a not-signed-in warning popup is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Our;

namespace Our.UI
{
    public class OpenIntelligenceScreenButton : MonoBehaviour
    {
        private const string TAG = "OpenIntelligenceScreenButton: ";
        private const bool CheckForErrors = true;

        private Button _OpenIntelligenceScreenButton;
        private NewRequiredComponentsWithID _NewComponentsWithID;

        [RequiredComponentIDAttribute (typeof (Button), optional: true)]
        [SerializeField] protected string _OpenIntelligenceScreenButtonComponentID = "open_intelligence_screen_button";

        /// <summary>
        /// Looks up the registry component on first access, adding it to the GameObject if none
        /// exists, and caches it for later lookups.
        /// </summary>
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

        private void UpdateComponentsWithID()
        {
            _OpenIntelligenceScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenIntelligenceScreenButtonComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            // The listener is attached once, in Awake, so each click runs the handler exactly
            // once.
            _OpenIntelligenceScreenButton.onClick.AddListener(OnOpenIntelligenceScreenButtonClicked);
        }

        private void OnOpenIntelligenceScreenButtonClicked()
        {
            if (Cloud.Get().IsAuthenticated())
            {
                // Skipping an already opened or opening screen prevents a second open request
                // while a transition is in progress.
                if(!IntelligenceScreen.Get().IsOpenedOrOpening)
                {
                    IntelligenceScreen.Get().OpenScreen();
                }
            }
            else
            {
                CloudBusyPopupScreen.Get().ShowNotSignedInWarning(null);
            }
        }
    }
}
