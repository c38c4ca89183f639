/*
 * Scene singleton that routes popup data to a registered popup that accepts it. Popups add and
 * remove themselves through RegisterInfoPopup and UnregisterInfoPopup; buttons call
 * OpenInfoPopupScreen. The first registered popup whose CanSetData returns true is opened with the
 * data and anchor, followed by a GUI sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


namespace Our.UI
{
    public class InfoPopupManager : MonoBehaviour
    {
        private const string TAG = "InfoPopupManager: ";

        /// <summary>
        /// Set by the first Awake; a later instance logs an error and leaves this unchanged.
        /// </summary>
        static InfoPopupManager _Instance;

        List<InfoPopup> _BuildingInfoPopups = new List<InfoPopup>();

        /// <summary>
        /// Returns null until an instance's Awake has run.
        /// </summary>
        public static InfoPopupManager Get()
        {
            return _Instance;
        }

        /// <summary>
        /// The loop stops at the first match, so when several popups accept the same data, the one
        /// registered earliest is used.
        /// </summary>
        public void OpenInfoPopupScreen(InfoPopupGuiDataBase.DataBase popupData, RectTransform indicatorRect)
        {
            InfoPopup foundInfoPopup = null;
            for (int i = 0; foundInfoPopup == null && i < _BuildingInfoPopups.Count; i++)
            {
                if (_BuildingInfoPopups[i].CanSetData(popupData))
                {
                    foundInfoPopup = _BuildingInfoPopups[i];
                }
            }

            // Nothing opens and no sound plays when no popup accepts the data.
            if (foundInfoPopup == null)
            {
                Debug.LogError(TAG + string.Format("Couldn't find appropriate building info popup for data ({0})!", popupData), this.gameObject);
                return;
            }

            foundInfoPopup.OpenScreen(popupData, indicatorRect);
            TCSoundManager.Get().GuiAudioSource.PlayClip("paper_panel");
        }

        /// <summary>
        /// Null popups and repeated registrations are ignored, so each popup appears at most once.
        /// </summary>
        public void RegisterInfoPopup(InfoPopup popup)
        {
            if (popup != null && !_BuildingInfoPopups.Contains(popup))
            {
                _BuildingInfoPopups.Add(popup);
            }
        }

        public void UnregisterInfoPopup(InfoPopup popup)
        {
            _BuildingInfoPopups.Remove(popup);
        }

        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
        }
    }
}
