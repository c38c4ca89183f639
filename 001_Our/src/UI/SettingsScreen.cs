/*
 * Runs a settings screen that shows one page at a time from the child pages registered under a
 * shared ID. It has a title, a shared okay/back button pair and one or more close buttons. Awake
 * claims the static singleton, resolves the UI parts by ID, activates every page so each page's
 * own Awake runs, and wires the buttons. OpenPage closes the other pages, resets the shared
 * buttons, records the current page and then opens it. Okay and back clicks are forwarded to that
 * current page, and pages change the shared buttons through the public setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SettingsScreen : BaseUnityUIScreen
    {
        private const string TAG = "SettingsScreen: ";

        /// <summary>
        /// Set by the first instance to run Awake; Get returns null until then.
        /// </summary>
        private static SettingsScreen _Instance;

        [SerializeField]
        [RequiredComponentID(typeof(Text), log: true)]
        private string _TitleTextComponentID = "title_text";
        private Text _TitleText;

        [RequiredComponentID(typeof(SettingsScreenPageBase), log: true)]
        [SerializeField]
        private string _PageComponentID = "settings_page";
        /// <summary>
        /// Several pages share one ID, so they are held as a list; OpenPage picks among them by
        /// exact runtime type.
        /// </summary>
        private List<SettingsScreenPageBase> _Pages;

        [SerializeField]
        [RequiredComponentID(typeof(Button), log: true)]
        private string _CloseButtonComponentID = "close_button";
        /// <summary>
        /// Every button registered under the close ID gets the same click handler and the same
        /// interactable state.
        /// </summary>
        private List<Button> _CloseButtons;

        [RequiredComponentID(typeof(Button), log: true)]
        [SerializeField]
        private string _OkayButtonComponentID = "okay_button";
        private Button _OkayButton;

        [RequiredComponentID(typeof(Button), log: true)]
        [SerializeField]
        private string _BackButtonComponentID = "back_button";
        private Button _BackButton;

        [SerializeField]
        [RequiredComponentID(typeof(Transform), log: true)]
        private string _GeneralButtonsParentComponentID = "general_buttons_parent";
        private Transform _GeneralButtonsParent;

        private NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Created on first use, adding the component to this GameObject if it is absent.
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

        /// <summary>
        /// Must run before anything reads these fields; Awake calls it before base.Awake and before
        /// the pages are touched.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _TitleText = NewComponentsWithID.GetRegisteredComponent<Text>(_TitleTextComponentID);
            _Pages = NewComponentsWithID.GetRegisteredComponents<SettingsScreenPageBase>(_PageComponentID);
            _CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
            _OkayButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OkayButtonComponentID);
            _BackButton = NewComponentsWithID.GetRegisteredComponent<Button>(_BackButtonComponentID);
            _GeneralButtonsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_GeneralButtonsParentComponentID);
        }
        
        [SerializeField]
        private SettingsDebugAccount _SettingsDebugAccount = new SettingsDebugAccount();
        public SettingsDebugAccount SettingsDebugAccount
        {
            get
            {
                return _SettingsDebugAccount;
            }
        }

        /// <summary>
        /// The page that okay and back clicks go to; null until the first OpenPage.
        /// </summary>
        private SettingsScreenPageBase _CurrentPage;

        public static SettingsScreen Get()
        {
            return _Instance;
        }

		public void OpenPage<T>() where T : SettingsScreenPageBase
		{
			OpenPage(typeof(T));
		}

        public void OpenPage(Type pageType)
        {
            // Match is on exact type, so a subclass of the requested page type is not found here.
            var page = _Pages.Find(p => p.GetType() == pageType);
            if (page == null)
            {
                Debug.LogError(TAG + "There is no page of type {0}!".Format_(pageType.Name));
                return;
            }

            // Close all open pages
            _Pages.ForEach(p =>
            {
                // The target is skipped, so an already open target keeps its open state instead of
                // being closed and reopened.
                if (p != page)
                {
                    SafeClosePage(p);
                }
            });

            // The shared buttons are reset to enabled but hidden before the page opens, so
            // whatever the page sets in OnPageOpened wins; for example, the account page shows the
            // back button there.
            _TitleText.text = page.Title;
            SetOkayButtonEnabled(true);
            SetOkayButtonVisible(false);
			SetBackButtonEnabled (true);
			SetBackButtonVisible (false);
            _CurrentPage = page;
			
            // If the page was already open, this only reactivates it and logs a warning, so
            // OnPageOpened does not run again after the reset above.
            page._OpenPage();
        }

        public T GetPage<T>() where T : SettingsScreenPageBase
        {
            // Returns null when no page has that exact type.
            return GetPage(typeof(T)) as T;
        }

        public SettingsScreenPageBase GetPage(Type pageType)
        {
            return _Pages.Find(p => p.GetType() == pageType);
        }

        public void SetCloseButtonEnabled(bool buttonEnabled)
        {
            _CloseButtons.ForEach(b => b.interactable = buttonEnabled);
        }

        public void SetOkayButtonEnabled(bool buttonEnabled)
        {
            _OkayButton.interactable = buttonEnabled;
        }

        public void SetOkayButtonVisible(bool visible)
        {
            _OkayButton.gameObject.SetActive(visible);
            UpdateGeneralButtons();
        }

        public void SetBackButtonEnabled(bool buttonEnabled)
        {
            _BackButton.interactable = buttonEnabled;
        }

        public void SetBackButtonVisible(bool visible)
        {
            _BackButton.gameObject.SetActive(visible);
            UpdateGeneralButtons();
        }

        protected override void Awake()
        {
            // Enforce singleton
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                // A duplicate returns here without resolving components, calling base.Awake or
                // wiring any buttons.
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            UpdateComponentsWithID();

            base.Awake();
            // Activating every page makes Unity run each page's Awake if it has not run yet, which
            // finds this screen and attaches the page's own listeners. OpenPage later hides the
            // pages that are not shown.
            _Pages.ForEach(p => p.gameObject.SetActive(true));

            _CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));

            _OkayButton.onClick.AddListener(OnOkayButtonClicked);
            _BackButton.onClick.AddListener(OnBackButtonClicked);
        }

        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // Each time the screen becomes visible it starts on the main page, whatever page was
            // shown last.
            OpenPage<SettingsScreenPageMain>();
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();
            // Only pages flagged as open go through _ClosePage, so their OnPageClosed runs; the
            // others are left as they are.
            _Pages.ForEach(p =>
            {
                if (p.IsOpened)
                {
                    p._ClosePage();
                }
            });
        }

        private void SafeClosePage(SettingsScreenPageBase page)
        {
            // An open page is closed through _ClosePage so its OnPageClosed runs. A page that was
            // never opened is only deactivated, which avoids the already-closed warning.
            if (page.IsOpened)
            {
                page._ClosePage();
            }
            else
            {
                page.gameObject.SetActive(false);
            }
        }

        private void UpdateGeneralButtons()
        {
            // The parent is active when either child is active. For example, okay hidden and back
            // shown keeps it active; with both hidden it turns off.
            _GeneralButtonsParent.gameObject.SetActive(_OkayButton.gameObject.activeSelf || _BackButton.gameObject.activeSelf);
        }

        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }

        private void OnOkayButtonClicked()
        {
            // Forwards to whichever page OpenPage last recorded.
            _CurrentPage.OnOkayButtonClicked();
        }

        private void OnBackButtonClicked()
        {
            _CurrentPage.OnBackButtonClicked();
        }
    }
}
