/*
 * Generic info popup with no widgets beyond the shared ones. Several instances can be registered
 * at once, and each accepts only GeneralData whose ID equals its own configured ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class InfoPopupGuiDataGeneral : InfoPopupGuiDataBase
    {
        private const string TAG = "InfoPopupGuiDataGeneral: ";

        [Serializable]
        public class GeneralData : DataBase
        {
            public string _InfoPopupID = string.Empty;
            public string[] _Modifiers = new string[0];

            /// <summary>
            /// Exact string match by Array.IndexOf; for example, with modifiers {"a","b"},
            /// HasModifier("b") is true and HasModifier("c") is false.
            /// </summary>
            public bool HasModifier(string modifier) { return Array.IndexOf(_Modifiers, modifier) >= 0; }
        }

        [SerializeField]
        string _InfoPopupID = string.Empty;

        public override bool CheckDataValidity(object data)
        {
            // The ID comparison lets the manager route data to one specific popup: data with ID
            // "x" is accepted only by a popup whose _InfoPopupID is "x", and empty IDs match each
            // other.
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(GeneralData)) && (data as GeneralData)._InfoPopupID == _InfoPopupID);
        }
    }
}
