/*
 * Popup for a soldier specialization: a header icon, a type label, and one row per property. Rows
 * are instances of a prefab, reused across openings and placed under a parent transform in data
 * order. RebuildGUI sizes the row pool to the payload's property count and then initializes each
 * visible row from its matching entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class InfoPopupGuiDataSoldierSpecialization : InfoPopupGuiDataBase
    {
        private const string TAG = "InfoPopupGuiDataSoldierSpecialization: ";

        /// <summary>
        /// One row's content: icon, name and value.
        /// </summary>
        [Serializable]
        public class SpecializationProperty
        {
            public Sprite _Icon;
            public LocalisedString _Name;
            public LocalisedString _Value;
        }

        [Serializable]
        public class SoldierSpecialAbilityData : DataBase
        {
            public Sprite _HeaderIcon;
            public LocalisedString _SpecializationType = new LocalisedString();
            /// <summary>
            /// Starts empty, which gives zero visible rows.
            /// </summary>
            public SpecializationProperty[] _SpecializationProperties = new SpecializationProperty[] {  };
        }

        [SerializeField]
        private InfoPopupGuiDataSoldierSpecializationProperty _PropertyPrefab;

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        private string _SpecializationTypeLabelComponentID = "specialization_type_label";

        [SerializeField]
        [RequiredComponentID(typeof(Image), useChildIfNotFound: true)]
        private string _HeaderIconImageComponentID = "header_icon_image";

        [SerializeField]
        [RequiredComponentID(typeof(Transform), useChildIfNotFound: true)]
        private string _PropertiesParentComponentID = "properties_parent";

        Text _SpecializationTypeLabel;

        Image _HeaderIconImage;

        Transform _PropertiesParent;

        /// <summary>
        /// Serialized so rows created in the editor, for example from the context menu, stay with
        /// the object and are reused at runtime.
        /// </summary>
        [SerializeField]
        List<InfoPopupGuiDataSoldierSpecializationProperty> _PropertyInstances = new List<InfoPopupGuiDataSoldierSpecializationProperty>();

        private void UpdateComponentsWithID()
        {
            _SpecializationTypeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SpecializationTypeLabelComponentID);
            _HeaderIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_HeaderIconImageComponentID);
            _PropertiesParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PropertiesParentComponentID);
        }

        /// <summary>
        /// Editor helper that lays out two rows for previewing the layout.
        /// </summary>
        [ContextMenu("Create Placeholder Propery Instances")]
        public void CreatePlaceholderProperyInstances()
        {
            PreparePropertyInstances(2);
        }

        /// <summary>
        /// Grows the pool but never shrinks it; extra rows are only deactivated. For example, with
        /// 3 rows and a count of 2 the loop runs to 3, creates nothing and hides row index 2; with
        /// 3 rows and a count of 5 it creates two rows and shows all five.
        /// </summary>
        private void PreparePropertyInstances(int instancesCount)
        {
            // Drops entries whose objects were destroyed, since Unity compares those equal to
            // null.
            _PropertyInstances.RemoveAll(instance => instance == null);

            for (int propertyIndex = 0; propertyIndex < Mathf.Max(instancesCount, _PropertyInstances.Count); propertyIndex++)
            {
                if (_PropertyInstances.Count <= propertyIndex)
                {
                    GameObject instance = OurPrefabUtils.Instatiate(_PropertyPrefab.gameObject) as GameObject;
                    InfoPopupGuiDataSoldierSpecializationProperty propertyComponent = instance.GetComponent<InfoPopupGuiDataSoldierSpecializationProperty>();
                    _PropertyInstances.Add(propertyComponent);
                }

                _PropertyInstances[propertyIndex].gameObject.SetActive(propertyIndex < instancesCount);
                // worldPositionStays is false, so each row keeps its prefab-local layout under the
                // parent.
                _PropertyInstances[propertyIndex].transform.SetParent(_PropertiesParent, false);
                // Sibling order follows list order, so rows appear in the order of the payload's
                // properties.
                _PropertyInstances[propertyIndex].transform.SetSiblingIndex(propertyIndex);
            }
        }

        public override bool CheckDataValidity(object data)
        {
            // Exact type check; derived payload types are not accepted.
            return (data != null && data.GetType() == typeof(SoldierSpecialAbilityData));
        }

        protected void Awake()
        {
            base.Awake();
            UpdateComponentsWithID();
        }

        /// <summary>
        /// The pool is prepared before the loop, so _PropertyInstances has at least as many rows as
        /// there are properties when they are indexed.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            SoldierSpecialAbilityData soldierSpecialAbilityData = (Data as SoldierSpecialAbilityData);

            _SpecializationTypeLabel.text = soldierSpecialAbilityData._SpecializationType;
            _HeaderIconImage.sprite = soldierSpecialAbilityData._HeaderIcon;
            PreparePropertyInstances(soldierSpecialAbilityData._SpecializationProperties.Length);

            for (int i = 0; i < soldierSpecialAbilityData._SpecializationProperties.Length; i++)
            {
                _PropertyInstances[i].Initialize(soldierSpecialAbilityData._SpecializationProperties[i]);
            }
        }
    }
}
