/*
 * Tech tree entry for an emplacement: it accepts only emplacement data handlers and shows the
 * emplacement's name with its icon. The icon image is looked up by ID in Awake before base.Awake
 * runs. Outside play mode the description is the data type ID wrapped in braces instead of the
 * emplacement name.
 */
namespace Our.UI {
using UnityEngine;
using UnityEngine.UI;

    public class TechTreeEmplacementItem : TechTreeItemBase {
        private const string TAG = "TechTreeEmplacementItem: ";


        [RequiredComponentID(typeof(Image), true)]
        [SerializeField] protected string _EmplacementImageComponentID = "emplacement_image";
        private Image _EmplacementImage;

        private void UpdateComponentsWithID()
        {
            _EmplacementImage = NewComponentsWithID.GetRegisteredComponent<Image>(_EmplacementImageComponentID);
        }
        public EmplacementDataHandlerBase EmplacementDataHandlerBase
        {
            get
            {
                // Null when Data is not an EmplacementDataHandlerBase.
                return Data as EmplacementDataHandlerBase;
            }
        }
        public override bool CheckDataValidity(object data)
        {
            // Any other data type, including null, is rejected.
            return data as EmplacementDataHandlerBase != null;
        }
        protected override void RebuildGUI()
        {
            if (Data != null)
            {
                if (Application.isPlaying)
                {
                    SetDescription(EmplacementDataHandlerBase.EmplacementName);
                }
                else
                {
                    // For example a type ID of "X" is shown as "{X}".
                    SetDescription("{" + EmplacementDataHandlerBase.GameDataTypeID + "}");
                }
                // The emplacement's icon is shown in both play and edit mode.
                _EmplacementImage.sprite = EmplacementDataHandlerBase.Icon;
            }
        }
        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
