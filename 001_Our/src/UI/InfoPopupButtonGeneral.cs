/*
 * Button that opens an info popup with one GeneralData block set in the inspector; the base class
 * handles the click and opening.
 */
using UnityEngine;


namespace Our.UI
{
    public class InfoPopupButtonGeneral : InfoPopupButtonGeneralBase
    {
        private const string TAG = "InfoPopupButtonGeneral: ";

        [SerializeField]
        InfoPopupGuiDataGeneral.GeneralData _InfoPopupData = new InfoPopupGuiDataGeneral.GeneralData();

        protected override InfoPopupGuiDataBase.DataBase InfoPopupData
        {
            get
            {
                return _InfoPopupData;
            }
        }
    }
}
