/*
 * Gate building in the military base. Its data always comes from GameData's gate handler, its info
 * button opens the building info screen for it, and its action UI hides the "button_enter" action.
 */
using UnityEngine;

namespace Our.UI
{
    // Gate specific representation of military base building
    public class MilitaryBaseBuildingGate : MilitaryBaseBuilding
    {
        private const string TAG = "MilitaryBaseBuildingGate: ";

        private static MilitaryBaseBuildingGate _Instance;

        public static MilitaryBaseBuildingGate Get()
        {
            return _Instance;
        }

        public override BuildingDataHandlerBase BaseBuildingData
        {
            get { return GameData.Get().GateBuildingDataHandler; }
        }

        protected override void OnInfoButtonClicked()
        {
            MilitaryBaseBuildingInfoScreen.Get().OpenScreen(this, BaseBuildingData);
        }

        /// <summary>
        /// A second instance logs an error and returns before base.Awake, so its base setup is
        /// skipped and Get keeps returning the first instance.
        /// </summary>
        protected override void Awake()
        {
            if (_Instance == null)
                _Instance = this;
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name );
                return;
            }

            base.Awake();
        }

        protected override void ActivateAndPrepareBuildingUI()
        {
            base.ActivateAndPrepareBuildingUI();

            SetBuildingActionsUIGameObjectActive("button_enter", false);
        }
    }
}
