/*
 * A promoted slot indicator for a slot that unlocks at a higher building level. It shows that
 * level in a label and toggles an animator flag for the purchase button. An info button opens a
 * localized warning that names the building and the required level. In Awake, optional components
 * are resolved by ID before the base Awake runs. Configure stores the building name that the info
 * message needs later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class PromotedLevelUpSlotIndicator : PromotedSlotIndicatorBase
    {
        private const string TAG = "PromotedLevelUpSlotIndicator: ";

        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            /// <summary>
            /// This maps to the animator's bool parameter "display_purchase_button".
            /// RegisterProperties adds it to the controller.
            /// </summary>
            public GUIAnimatorBoolProperty _DisplayPurchaseButton = new GUIAnimatorBoolProperty("display_purchase_button");
        
            protected override void RegisterProperties()
            {
                AddProperty(_DisplayPurchaseButton);
            }
        }
    
        [RequiredComponentIDAttribute (typeof (Animator), optional: true)]
        [SerializeField] protected string _AnimatorComponentID = "animator";
    
        [RequiredComponentIDAttribute (typeof (UnityEngine.UI.Text), optional: true)]
        [SerializeField] protected string _LevelLabelComponentID = "level_label";
    
        [RequiredComponentIDAttribute (typeof (UnityEngine.UI.Button), optional: true)]
        [SerializeField] protected string _UnlockInfoButtonComponentID = "unlock_info_button";

        private Animator _Animator;
        private UnityEngine.UI.Text _LevelLabel;
        private Button _UnlockInfoButton;
        private int _Level;
        private string _BuildingName;
    
        [SerializeField] private AnimatorController _AnimatorController = new AnimatorController();

        private void UpdateComponentsWithID()
        {
            // The animator and the info button are only looked up when their IDs are non-empty.
            // The level label is looked up unconditionally.
            if (!_AnimatorComponentID.IsEmptyOrNull())
            {
                _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            }
            _LevelLabel = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_LevelLabelComponentID);
            if (!_UnlockInfoButtonComponentID.IsEmptyOrNull())
            {
                _UnlockInfoButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UnlockInfoButtonComponentID);
            }
        }
    
        /// <summary>
        /// Setting Level goes through SetLevel, so the label stays in sync with the stored value.
        /// </summary>
        public int Level
        {
            get
            {
                return _Level;
            }
            set
            {
                SetLevel(value);
            }
        }
    
        public void Configure(bool visible, int purchaseCost, string buildingName)
        {
            base.Configure(visible, purchaseCost);
            _BuildingName = buildingName;
        
            if (_Animator != null)
            {
                // The animator flag mirrors the same visibility that the base class applies to the
                // purchase-slot parent. It is only set when an animator was found.
                _AnimatorController._DisplayPurchaseButton.SetValue(visible);
            }
        }

        protected new void Awake()
        {
            // The lookups run before base.Awake so the fields are filled before base
            // initialization continues. Animator setup and listener wiring then depend on what was
            // found.
            UpdateComponentsWithID();
            base.Awake();
            if (_Animator != null)
            {
                _AnimatorController.Initialize(_Animator);
            }
            if (_UnlockInfoButton != null)
            {
                _UnlockInfoButton.onClick.AddListener(OnUnlockInfoButtonClicked);
            }
        }

        private void SetLevel(int level)
        {
            _Level = level;
            if (_LevelLabel != null)
            {
                _LevelLabel.text = this.Level.ToString();
            }
        }

        private void OnUnlockInfoButtonClicked()
        {
            // The localisation key is formatted with the building name from the last Configure and
            // the current Level.
            string message = Localisation.Get().GetString("BUILDING_LEVEL_REQUIRED_FOR_SLOR", _BuildingName, this.Level);
            SimpleMessagePopup.Get().ShowWarning(message);
        }
    }
}
