/*
 * Popup for one soldier property that swaps in a background sprite from the payload on top of the
 * shared fields. SoldierInfoPopupConfiguration holds one payload of this type per property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class InfoPopupGuiDataSoldierProperty : InfoPopupGuiDataBase
    {
        private const string TAG = "InfoPopupGuiDataSoldierProperty: ";

        [Serializable]
        public class SoldierPropertyData : DataBase
        {
            public Sprite _BackgroundSprite;
        }

        [SerializeField]
        [RequiredComponentID(typeof(Image), useChildIfNotFound: true)]
        private string _BackgroundImageComponentID = "background_image";

        Image _BackgroundImage;

        private void UpdateComponentsWithID()
        {
            _BackgroundImage = NewComponentsWithID.GetRegisteredComponent<Image>(_BackgroundImageComponentID);
        }

        protected void Awake()
        {
            base.Awake();
            UpdateComponentsWithID();
        }

        /// <summary>
        /// Exact type comparison, so a subclass of SoldierPropertyData is rejected.
        /// </summary>
        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType() == typeof(SoldierPropertyData));
        }

        /// <summary>
        /// The background is set after the shared fields are filled.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            SoldierPropertyData soldierPropertyData = (Data as SoldierPropertyData);
            _BackgroundImage.sprite = soldierPropertyData._BackgroundSprite;
        }
    }
}
