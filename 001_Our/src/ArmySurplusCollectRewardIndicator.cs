/*
 * Shows or hides a reward-collect indicator according to whether the army surplus shop item data
 * handler reports a collectable reward, and passes clicks on to that handler's CollectReward. The
 * indicator's parent Transform is looked up once in Awake through the ID registry component, so
 * Update and OnClickedOnIndicator depend on Awake having run first.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Army surplus collect reward indicator.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ArmySurplusCollectRewardIndicator : MonoBehaviour
    {
        private const string TAG = "ArmySurplusCollectRewardIndicator: ";

        //----- Variables
        Transform _ArmySurplusCollectRewardIndicatorParent;

        NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Key used in Awake to fetch the indicator parent from the ID registry, so a Transform
        /// must be registered under this same ID.
        /// </summary>
        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        string _ArmySurplusCollectRewardIndicatorParentComponentID = "collect_army_surplus_reward_indicator";
        //----- Variables

        //----- Access
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                // The registry is fetched lazily, and GetOrAddComponent adds it to the GameObject
                // if it is not already there.
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }
        void UpdateComponentsWithID()
        {
            _ArmySurplusCollectRewardIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_ArmySurplusCollectRewardIndicatorParentComponentID);
        }
        //----- Access

        //----- Events
        public void OnClickedOnIndicator()
        {
            GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.CollectReward(this._ArmySurplusCollectRewardIndicatorParent);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        protected void Update()
        {
            // The parent's active state is checked again every frame, so the indicator follows the
            // handler's state without any event wiring.
            _ArmySurplusCollectRewardIndicatorParent.gameObject.SetActive(GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.CanCollectReward());
        }
        //----- Events
    }
}
