/*
 * Opens the settings screen from a button click. In Awake, the button is found through the
 * component-ID registry and the handler is attached. When clicked, the handler asks the settings
 * screen singleton to open unless it is already opened or opening. Unlike the intelligence button,
 * there is no sign-in check.
 */
using UnityEngine;
using UnityEngine.UI;
using Our;

namespace Our.UI
{
    [RequireComponent (typeof (NewRequiredComponentsWithID))]
    public class OpenSettingsScreenButton : MonoBehaviour
    {
        private const string TAG = "OpenSettingsScreenButton: ";

        private Button _OpenSettingsScreenButton;
    
        private NewRequiredComponentsWithID _NewComponentsWithID;

        [SerializeField]
        [RequiredComponentIDAttribute (typeof (Button), optional: true)]
        private string _OpenSettingsScreenButtonComponentID = "open_settings_screen_button";

        /// <summary>
        /// Lazily fetches the registry component, adding one if missing, and caches it so later
        /// lookups skip the component search.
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
            _OpenSettingsScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenSettingsScreenButtonComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            _OpenSettingsScreenButton.onClick.AddListener(OnOpenSettingsScreenButtonClicked);
        }

        /// <summary>
        /// The IsOpenedOrOpening guard means repeated clicks during an opening transition do not
        /// restart it.
        /// </summary>
        private void OnOpenSettingsScreenButtonClicked()
        {
            if (!SettingsScreen.Get().IsOpenedOrOpening)
            {
                SettingsScreen.Get().OpenScreen();
            }
        }
    }
}
