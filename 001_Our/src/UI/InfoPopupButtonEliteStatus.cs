/*
 * Picks the info popup's content and anchor from whether elite status is unlocked in the skill
 * tree. In Awake it resolves two anchor RectTransforms by component ID and then finds skill-tree
 * data on this object or a parent. The base class's click handler reads the two overridden
 * properties at click time, so a change in the unlock state between clicks is reflected in the
 * next popup. With no skill-tree data found, the data property yields null and the anchor falls
 * back to the base class's target transform.
 */
using UnityEngine;


namespace Our.UI
{
    public class InfoPopupButtonEliteStatus : InfoPopupButtonGeneralBase
    {
        private const string TAG = "InfoPopupButtonEliteStatus: ";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), useChildIfNotFound: true)]
        protected string _StandardStatusTargetTransformComponentID = "standard_info_popup_target_transform";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), useChildIfNotFound: true)]
        protected string _EliteStatusTargetTransformComponentID = "elite_info_popup_target_transform";

        /// <summary>
        /// Values serialized under the field name _InfoPopupData still load into this field.
        /// </summary>
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_InfoPopupData")]
        InfoPopupGuiDataEliteStatus.EliteStatusData _StandardStatusData = new InfoPopupGuiDataEliteStatus.EliteStatusData();

        [SerializeField]
        InfoPopupGuiDataEliteStatus.EliteStatusData _EliteStatusData = new InfoPopupGuiDataEliteStatus.EliteStatusData();

        RectTransform _StandardStatusTargetTransform;
        RectTransform _EliteStatusTargetTransform;

        /// <summary>
        /// Set once in Awake from an IComponentWithGameDataWithSkillTree found on this object or an
        /// ancestor; stays null if none is found.
        /// </summary>
        IGameDataWithSkillTree _GameDataWithSkillTree;

        private void UpdateComponentsWithID()
        {
            _StandardStatusTargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_StandardStatusTargetTransformComponentID);
            _EliteStatusTargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_EliteStatusTargetTransformComponentID);
        }

        protected override InfoPopupGuiDataBase.DataBase InfoPopupData
        {
            get
            {
                return GetCurrentStatusData();
            }
        }

        protected override RectTransform TargetTransform
        {
            get
            {
                return GetCurrentTargetRectTransform();
            }
        }

        /// <summary>
        /// Returns the elite data when the skill tree reports elite status unlocked, the standard
        /// data when it does not, and null when there is no skill-tree data at all.
        /// </summary>
        protected InfoPopupGuiDataEliteStatus.EliteStatusData GetCurrentStatusData()
        {
            InfoPopupGuiDataEliteStatus.EliteStatusData result = null;

            if (_GameDataWithSkillTree != null)
            {
                if (_GameDataWithSkillTree.SkillTree.EliteStatusUnlocked)
                {
                    result = _EliteStatusData;
                }
                else
                {
                    result = _StandardStatusData;
                }
            }

            return result;
        }

        /// <summary>
        /// Starts from the base target so that, without skill-tree data, the generic
        /// info_popup_target_transform is used instead of either status-specific anchor.
        /// </summary>
        protected RectTransform GetCurrentTargetRectTransform()
        {
            RectTransform result = base.TargetTransform;

            if (_GameDataWithSkillTree != null)
            {
                if (_GameDataWithSkillTree.SkillTree.EliteStatusUnlocked)
                {
                    result = _EliteStatusTargetTransform;
                }
                else
                {
                    result = _StandardStatusTargetTransform;
                }
            }

            return result;
        }

        /// <summary>
        /// The two status anchors are resolved before base.Awake, which resolves the button and
        /// hooks up the click listener.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();

            if (_GameDataWithSkillTree == null)
            {
                IComponentWithGameDataWithSkillTree componentWithGameDataWithSkillTree = GetComponentInParent<IComponentWithGameDataWithSkillTree>();

                if (componentWithGameDataWithSkillTree != null)
                {
                    _GameDataWithSkillTree = componentWithGameDataWithSkillTree.GameDataWithSkillTree;
                }
            }

            // Reached both when no parent provider exists and when the provider returns null data.
            if (_GameDataWithSkillTree == null)
            {
                Debug.LogError(TAG + "There is no data handler available!", this.gameObject);
            }
        }
    }
}
