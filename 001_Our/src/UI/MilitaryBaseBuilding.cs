/*
 * Drives the shared actions UI for a base building. A click warns when the commander level is too
 * low, then opens the UI and sets up its enter, info and upgrade buttons from the building's level
 * and lock state. When an upgrade finishes, the state is saved, and an open UI for this building
 * is closed and reopened so the buttons match the new level.
 */
using UnityEngine;

namespace Our.UI
{
	public abstract class MilitaryBaseBuilding : MilitaryBaseBuildingBase
    {
        private const string TAG = "MilitaryBaseBuilding: ";

        private LocalisedString _PlayerLevelLowMessage = new LocalisedString("PLAYER_LEVEL_LOW_POPUP");


        protected override void OnUpgradeFinished()
        {
            SaveBuildingState();

            // Expand and contract actions UI to refresh it
            if( _CurrentlyActiveBuilding == this )
            {
                // Closing before reopening makes ActivateAndPrepareBuildingUI rebuild the buttons;
                // after a first build, for example, the label changes from BUILD to UPGRADE and
                // the enter button appears.
                MilitaryBaseBuildingBase.DeactivateBuildingUI();

                ActivateAndPrepareBuildingUI();
            }
        }


        protected override void OnUpgradeStarted()
        {
        }


        public override void OnClick( UnityEngine.EventSystems.BaseEventData data )
        {
            // The warning does not stop the click: the UI still opens below, where a locked
            // building gets no upgrade button.
            if (IsLockedByCommanderLevel())
            {
                // The level shown is the commander level required by the building's first level.
                int minLevel = BaseBuildingData.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel;

                SimpleMessagePopup.Get().ShowWarning(_PlayerLevelLowMessage.Format(minLevel));
            }

            ActivateAndPrepareBuildingUI();
        }


        protected virtual void ActivateAndPrepareBuildingUI()
        {
            // Nothing is configured when the base class declines to activate the UI.
            if( ActivateBuildingUI() == false )
            {
                return;
            }

            // Level 0 means not yet built, so there is no enter button and the upgrade button
            // reads BUILD.
            if( this.CurrentLevel > 0 )
            {
                SetBuildingActionsUIGameObjectActive( "button_enter", true );
                SetBuildingActionsButtonInteractable( "button_enter", true );

                SetBuildingActionsUIText( "button_upgrade_text", "UPGRADE" );
            }
            else
            {
                SetBuildingActionsUIGameObjectActive( "button_enter", false );

                SetBuildingActionsUIText( "button_upgrade_text", "BUILD" );
            }

            SetOnClickCallback( "button_enter", OnEnterButtonClicked );
            SetOnClickCallback( "button_info", OnInfoButtonClicked );

            SetBuildingActionsUIGameObjectActive( "button_info", true );
            SetBuildingActionsButtonInteractable( "button_info", true );

            // Check if this building has required commander level
            if (!IsLockedByCommanderLevel() && BaseBuildingData.BuildingLevel < BaseBuildingData.MaxBuildingLevel)
            {
                SetOnClickCallback("button_upgrade", OnUpgradeButtonClicked);

                SetBuildingActionsUIGameObjectActive("button_upgrade", true);
                SetBuildingActionsButtonInteractable("button_upgrade", true);
            }

            else {

                // A locked building or one already at MaxBuildingLevel loses the callback, and its
                // button is hidden and disabled.
                SetOnClickCallback("button_upgrade", null);

                SetBuildingActionsUIGameObjectActive("button_upgrade", false);
                SetBuildingActionsButtonInteractable("button_upgrade", false);
            }

        }

        // Returns whether the upgrade could be started
        public virtual bool ConditionalyStartUpgrade()
        {
            if( CanBeUpgraded() )
            {
                StartUpgrade();

                return true;
            } 

            return false;
        }

        protected virtual void OnInfoButtonClicked()
        {
            Debug.Log( TAG + "INFO CLICKED" );
        }


        protected virtual void OnEnterButtonClicked()
        {
            Debug.Log( TAG + "ENTER CLICKED" );
        }


        protected virtual void OnUpgradeButtonClicked()
        {
            Debug.Log( TAG + "UPGRADE OR BUILD CLICKED" );
            // The same handler serves both the BUILD and UPGRADE labels; the screen receives this
            // building and its data.
            MilitaryBaseUpgradeBuildingScreen.Get().OpenScreen( this, this.BaseBuildingData );
        }
    }
}
