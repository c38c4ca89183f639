/*
 * The shared base of promoted slot indicators. It resolves an optional purchase button, cost label
 * and purchase-section parent by component ID. Configure shows or hides that section and writes
 * the cost. Purchase button clicks are relayed through a public multicast delegate, which owners
 * such as the indicator list subscribe to with +=. Lookups run before the base Awake, so the
 * button listener is attached only if the button was found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent (typeof (NewRequiredComponentsWithID))]
    [RequireComponent (typeof (DynamicScreenComponent))]
    public class PromotedSlotIndicatorBase : ScreenComponentBase
    {
        private const string TAG = "PromotedSlotIndicatorBase: ";

        public delegate void OnPurchaseSlotButtonClickedDelegate();

        [SerializeField] [RequiredComponentIDAttribute (typeof (Button), optional: true)]
        protected string _PurchaseSlotButtonComponentID = "purchase_slot_button";
        [SerializeField] [RequiredComponentIDAttribute (typeof (UnityEngine.UI.Text), optional: true)]
        protected string _PurchaseSlotCostHCLabelComponentID = "purchase_slot_cost_hc_label";
        [SerializeField] [RequiredComponentIDAttribute (typeof (Transform), optional: true)]
        protected string _PurchaseSlotParentComponentID = "purchase_slot_parent";

        private Button _PurchaseSlotButton;
        private UnityEngine.UI.Text _PurchaseSlotCostHCLabel;
        private Transform _PurchaseSlotParent;
    
        public OnPurchaseSlotButtonClickedDelegate _OnPurchaseSlotButtonClicked;

        private void UpdateComponentsWithID()
        {
            // An empty ID skips the lookup and leaves the field null. Configure and Awake then
            // ignore that part.
            if (!_PurchaseSlotButtonComponentID.IsEmptyOrNull())
            {
                _PurchaseSlotButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseSlotButtonComponentID);
            }
            if (!_PurchaseSlotCostHCLabelComponentID.IsEmptyOrNull())
            {
                _PurchaseSlotCostHCLabel = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_PurchaseSlotCostHCLabelComponentID);
            }
            if (!_PurchaseSlotParentComponentID.IsEmptyOrNull())
            {
                _PurchaseSlotParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PurchaseSlotParentComponentID);
            }
        }

        /// <summary>
        /// Visibility only toggles the purchase-section parent. The cost label is updated
        /// regardless of visibility.
        /// </summary>
        protected virtual void Configure(bool visible, int purchaseCost)
        {
            if (_PurchaseSlotParent != null)
            {
                _PurchaseSlotParent.gameObject.SetActive(visible);
            }
            if (_PurchaseSlotCostHCLabel != null)
            {
                _PurchaseSlotCostHCLabel.text = purchaseCost.ToString();
            }
        }

        protected new void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
            if (_PurchaseSlotButton != null)
            {
                _PurchaseSlotButton.onClick.AddListener(OnPurchaseSlotButtonClicked);
            }
        }

        private void OnPurchaseSlotButtonClicked()
        {
            // Clicks with no subscriber are ignored.
            if (_OnPurchaseSlotButtonClicked != null)
            {
                _OnPurchaseSlotButtonClicked();
            }
        }
    }
}
