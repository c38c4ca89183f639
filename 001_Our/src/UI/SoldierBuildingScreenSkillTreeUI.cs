namespace Our.UI
{
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



/// <summary>
/// Class that handles skill tree UI's in any building screen implementer.
/// </summary>
[RequireComponent(typeof(SoldierBuildingScreenBase))]
[RequireComponent(typeof(SoldierPropertyChangeIndicatorUI))]
public class SoldierBuildingScreenSkillTreeUI : BuildingScreenSkillTreeUI
{
    #region STATIC VARS.
    const string TAG = "SoldierBuildingScreenSkillTreeUI: ";
    #endregion

    #region MEMBER VARS.
    SoldierBuildingScreenBase _SoldierBuildingScreen;
    SoldierPropertyChangeIndicatorUI _SoldierPropertyChangeIndicatorUI;
    #endregion

    #region BuildingScreenSkillTreeUI Impl.
    /// <summary>
    /// Gets the game data with skill tree.
    /// </summary>
    /// <returns>The game data with skill tree.</returns>
    protected override IGameDataWithSkillTree GetGameDataWithSkillTree()
    {
        // Can be called before this component's Awake has cached the screen, so the screen is
        // fetched lazily here.
        if (_SoldierBuildingScreen == null)
            _SoldierBuildingScreen = GetComponent<SoldierBuildingScreenBase>();

        return _SoldierBuildingScreen.SoldierData;
    }

    /// <summary>
    /// Raises the indicate skill data change event.
    /// </summary>
    protected override void OnIndicateSkillDataChange(SkillDataHandlerBase skillDataBase)
    {
        // Casting with 'as' gives null for a skill that is not a soldier skill; that null is
        // passed on to CalculateSoldierPropertiesForSkill.
        _SoldierPropertyChangeIndicatorUI.ShowPropertyChange
        (
			_SoldierBuildingScreen.SoldierData,
		    _SoldierBuildingScreen.SoldierData.CalculateSoldierPropertiesForSkill(skillDataBase as SoldierSkillDataHandlerBase)
        );
    }
    #endregion

    #region MONO BEHAVIOUR OVERRIDES.
    protected override void OnScreenOpening()
    {
        // Base call in the middle!
        base.OnScreenOpening();

        // Subscribe to events.
        GameData.Get().HospitalDataHandler._OnBuildingLevelChanged += OnHospitalBuildingLevelChanged;
        // The hospital and arsenal levels are listened to only while the screen is open; each
        // level change redraws the tree.
        GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;
    }

    protected override void OnScreenClosed()
    {
        // Base call in the middle!
        base.OnScreenClosed();

        // Unsubscribe from events.
        GameData.Get().HospitalDataHandler._OnBuildingLevelChanged -= OnHospitalBuildingLevelChanged;
        // Must mirror OnScreenOpening exactly, or the handlers stay attached to the global data
        // after the screen closes.
        GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
    }
	#endregion

	#region EVENT HANDLERS.
	protected override void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
	{		
        // Base call in the middle!
        base.OnSkillButtonClicked(skillButton);		

        // Check whether skill level data is locked.
        if (SelectedSkillButton.SkillData.IsLocked())
        {
            // Clicking a locked skill still selects it through the base call; this only adds a
            // warning that names the building level needed to unlock it.
            SimpleMessagePopup.Get().ShowWarning
            (
                Localisation.Get().GetString
                (
                    "LOCKED_SKILL_REQUIRED_BUILDING_LEVEL_WARNING",
                    SelectedSkillButton.SkillData._MinLevelToUnlock
                )
            );
        }
	}
	#endregion

	#region UNITY MONO.
    protected void Awake()
    {
        // Base call in the middle!
        base.Awake();

        // Cache components.
        _SoldierBuildingScreen = GetComponent<SoldierBuildingScreenBase>();
        _SoldierPropertyChangeIndicatorUI = GetComponent<SoldierPropertyChangeIndicatorUI>();
    }
    #endregion

        #region EVENT HANDLERS.
        // When the hospital building level has been changed.
        void OnHospitalBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            // Update the GUI.
            UpdateGUI();
        }

        // When the arsenal building level has been changed.
        void OnArsenalBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            // Update the GUI.
            UpdateGUI();
        }
        #endregion
}
}
