/*
 * Settings page that lists one language indicator per CustomLanguage value and applies the chosen
 * one when OK is pressed. Indicators are created each time the page opens and destroyed each time
 * it closes. The page tracks the single selected indicator in _CurrentLangButton: every
 * indicator's selection event routes to OnLanguageButtonSelected, which deselects the previous
 * one.
 */
namespace Our.UI {
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

    public class SettingsScreenPageLanguages : SettingsScreenPageBase {
        private const string TAG = "SettingsScreenPageLanguages: ";

        /// <summary>
        /// Prefab cloned once per language.
        /// </summary>
        [SerializeField] private SettingsScreenLanguageIndicator _LanguageButton = null;
        private List<SettingsScreenLanguageIndicator> _LanguageButtons;
        private SettingsScreenLanguageIndicator _CurrentLangButton;

        [SerializeField] private RectTransform _ContentParent;
        [SerializeField] private UnityEngine.UI.Button _OKButton;

        private void Start()
        {
            _OKButton.onClick.AddListener(OnOkButtonClicked);
        }

        protected override void OnPageOpened()
        {
            base.OnPageOpened();
            CreateLanguageButtons();
        }

        protected override void OnPageClosed()
        {
            base.OnPageClosed();
            DestroyLanguageButtons();
        }

        private void CreateLanguageButtons()
        {
            CustomLanguage currentLang = Localisation.Get().CurrentCustomLanguage;

            _LanguageButtons = new List<SettingsScreenLanguageIndicator>();
            // Cleared before the loop so the first SetSelected(true) below finds no previous
            // button to deselect.
            _CurrentLangButton = null;

            foreach (CustomLanguage lang in Enum.GetValues(typeof(CustomLanguage)).Cast<CustomLanguage>())
            {
                SettingsScreenLanguageIndicator langButton = (SettingsScreenLanguageIndicator)Instantiate(_LanguageButton, Vector3.zero, Quaternion.identity);
                langButton.gameObject.transform.SetParent(_ContentParent);
                // The transform is reset after parenting so each clone starts with the transform
                // Reset gives it under the content parent.
                langButton.gameObject.transform.Reset();
                langButton.SetLanguage(lang);
                langButton.OnLanguageButtonSelected += OnLanguageButtonSelected;
                _LanguageButtons.Add(langButton);


                if (currentLang == lang)
                {
                    // This raises OnLanguageButtonSelected, which already records the button as
                    // current; the next line sets the same value again.
                    langButton.SetSelected(true);
                    _CurrentLangButton = langButton;
                }
            }
        }

        private void DestroyLanguageButtons()
        {
            for (int i = 0; i < _LanguageButtons.Count; i++)
            {
                _LanguageButtons[i].OnLanguageButtonSelected -= OnLanguageButtonSelected;

                // Destroy is deferred and used in play mode; in the editor outside play mode
                // DestroyImmediate is used instead.
                if (Application.isPlaying)
                {
                    Destroy(_LanguageButtons[i].gameObject);
                }
                else
                {
                    DestroyImmediate(_LanguageButtons[i].gameObject);
                }
            }
            _LanguageButtons = null;
        }

        /// <summary>
        /// Example: with English current and French clicked, English is deselected and French
        /// becomes _CurrentLangButton.
        /// </summary>
        private void OnLanguageButtonSelected(SettingsScreenLanguageIndicator langButton)
        {
            // Deasctivate current lang button.
            if (_CurrentLangButton != null)
            {
                _CurrentLangButton.SetSelected(false);
            }

            // Active lang clicked button.
            _CurrentLangButton = langButton;
        }

        private void OnOkButtonClicked()
        {
            // The language is only loaded here, so changing selections without pressing OK changes
            // nothing.
            Localisation.Get().LoadLanguage(_CurrentLangButton.GetLanguage());
            
            SettingsScreenPageBase.OpenPage<SettingsScreenPageMain>();
        }
    }
}
