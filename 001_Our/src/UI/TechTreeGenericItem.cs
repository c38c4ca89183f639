/*
 * Tech tree entry built from inspector-set ItemData holding an icon, a level and a localised text.
 * RebuildGUI shows the text, localised in play mode or as its localisation key in the editor, and
 * sets the icon in both modes. The image is looked up by ID in Awake before base.Awake runs.
 */
namespace Our.UI {
using UnityEngine;
using UnityEngine.UI;

    public class TechTreeGenericItem : TechTreeItemBase {
        private const string TAG = "TechTreeGenericItem: ";

        [System.Serializable]
        public class ItemData {
            public Sprite              _ItemIcon    = null;
            public int                 _Level       = 1;
            public LocalisedString     _ItemText    = new LocalisedString();
        }

        [RequiredComponentID(typeof(Image), true)]
        [SerializeField] protected string _ItemImageComponentID = "item_image";
        private Image _ItemImage;

        private void UpdateComponentsWithID()
        {
            _ItemImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ItemImageComponentID);
        }
        /// <summary>
        /// Hides the base Data with a typed view that is null when the stored data is not an
        /// ItemData.
        /// </summary>
        public new ItemData Data
        {
            get
            {
                return base.Data as ItemData;
            }
        }

        protected override void RebuildGUI()
        {
            if (Data != null)
            {
                if (Application.isPlaying)
                {
                    SetDescription(Data._ItemText);
                }
                else
                {
                    // Outside play mode the raw localisation key is shown instead of a translated
                    // string.
                    SetDescription(Data._ItemText.LocalisationKey);
                }
                _ItemImage.sprite = Data._ItemIcon;
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
