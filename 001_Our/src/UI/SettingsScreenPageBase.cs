/*
 * Base class for settings pages. It keeps an open flag, lets derived pages react to opening and
 * closing, and routes button visibility and enabled state to the owning settings screen. The
 * screen calls _OpenPage and _ClosePage, which toggle the GameObject and call OnPageOpened or
 * OnPageClosed only when the flag actually changes.
 */
using System;
using UnityEngine;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SettingsScreenPageBase : MonoBehaviour
	{
	    private const string TAG = "SettingsScreenPageBase: ";

        [SerializeField]
        private LocalisedString _TitleString = new LocalisedString(String.Empty);

        private NewRequiredComponentsWithID _NewComponentsWithID;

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

        public bool IsOpened { get; private set; }
        /// <summary>
        /// The localized string is converted to text on read; derived pages may override the title.
        /// </summary>
        public virtual string Title { get { return _TitleString; } }
		public SettingsScreen SettingsScreen { get; private set; }

		/// <summary>
		/// Relays to the singleton screen, so a screen must already have run its Awake.
		/// </summary>
		public static void OpenPage<T>() where T : SettingsScreenPageBase
		{
			SettingsScreen.Get().OpenPage<T>();
		}

		public static void OpenPage(Type pageType)
		{
			SettingsScreen.Get().OpenPage(pageType);
		}

		public void _OpenPage()
        {
            // Activation comes before the check, so an open page that was deactivated is shown
            // again without a second OnPageOpened.
            gameObject.SetActive(true);

            if (IsOpened)
            {
                Debug.LogWarning(TAG + "Page {0} is already opened!".Format_(GetType()));
                return;
            }

            IsOpened = true;
		    OnPageOpened();
		}

        public void _ClosePage()
        {
            // Deactivates even when the page is already closed; only a change of the flag triggers
            // OnPageClosed.
            gameObject.SetActive(false);

            if (!IsOpened)
            {
                Debug.LogWarning(TAG + "Page {0} is already closed!".Format_(GetType()));
                return;
            }

            IsOpened = false;
		    OnPageClosed();
        }

        public virtual void OnOkayButtonClicked() { }

		public virtual void OnBackButtonClicked() { }

        protected void Awake()
        {
			// Searches this object and its parents; the protected button helpers below rely on
			// this reference being set.
			SettingsScreen = gameObject.GetComponentInParent<SettingsScreen>();
        }

        protected virtual void OnPageOpened() { }
        protected virtual void OnPageClosed() { }

        protected void SetOkayButtonEnabled(bool enabled)
        {
            SettingsScreen.SetOkayButtonEnabled(enabled);
        }

        protected void SetOkayButtonVisible(bool visible)
        {
            SettingsScreen.SetOkayButtonVisible(visible);
        }

        protected void SetBackButtonEnabled(bool enabled)
        {
            SettingsScreen.SetBackButtonEnabled(enabled);
        }

        protected void SetBackButtonVisible(bool visible)
        {
            SettingsScreen.SetBackButtonVisible(visible);
        }
	}
}
