/*
 * Row in the specialization popup that shows one property's icon, name and value. The popup
 * creates it from a prefab and calls Initialize, which resolves its three widgets by component ID
 * and fills them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class InfoPopupGuiDataSoldierSpecializationProperty : MonoBehaviour
    {
        private const string TAG = "InfoPopupGuiDataSoldierSpecializationProperty: ";

        [SerializeField]
        [RequiredComponentID(typeof(Image), useChildIfNotFound: true)]
        private string _IconImageComponentID = "icon_image";

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        private string _NameLabelComponentID = "name_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        private string _ValueLabelComponentID = "value_label";

        Image _IconImage;

        Text _NameLabel;

        Text _ValueLabel;

        NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Cached on first use; adds the component if the GameObject lacks it.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _IconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_IconImageComponentID);
            _NameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_NameLabelComponentID);
            _ValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueLabelComponentID);
        }

        /// <summary>
        /// Resolves the widgets on every call instead of in Awake, so a row can be filled right
        /// after it is instantiated without any separate setup step.
        /// </summary>
        public void Initialize(InfoPopupGuiDataSoldierSpecialization.SpecializationProperty specializationProperty)
        {
            UpdateComponentsWithID();

            _IconImage.sprite = specializationProperty._Icon;
            _NameLabel.text = specializationProperty._Name;
            _ValueLabel.text = specializationProperty._Value;
        }
    }
}
