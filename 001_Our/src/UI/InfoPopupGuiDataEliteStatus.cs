/*
 * Popup for elite status that shows a status name in its own color on top of the shared header,
 * description and highlight. The button variant for elite status decides whether the elite or the
 * standard EliteStatusData is passed in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class InfoPopupGuiDataEliteStatus : InfoPopupGuiDataBase
    {
        private const string TAG = "InfoPopupGuiDataEliteStatus: ";

        [Serializable]
        public class EliteStatusData : DataBase
        {
            public LocalisedString _StatusName;
            /// <summary>
            /// White unless set in the inspector, so an unset color leaves the name readable.
            /// </summary>
            public Color _StatusColor = Color.white;
        }

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _StatusNameLabelComponentID = "status_name_label";

        Text _StatusNameLabel;

        private void UpdateComponentsWithID()
        {
            _StatusNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StatusNameLabelComponentID);
        }

        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(EliteStatusData)));
        }

        /// <summary>
        /// The shared widgets are filled first, then the status name text and tint are set from the
        /// payload.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            EliteStatusData eliteStatusData = (Data as EliteStatusData);

            _StatusNameLabel.text = eliteStatusData._StatusName;
            _StatusNameLabel.color = eliteStatusData._StatusColor;
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
