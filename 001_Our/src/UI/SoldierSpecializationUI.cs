/*
 * Drives the specialization part of a building screen, which has a single specialization button.
 * Clicking the button makes it the selection in the sibling BuildingScreenSkillSelection and opens
 * an info popup. RebuildGUI runs when the selection changes, when the screen becomes visible, and
 * when the soldier's building level changes while the screen is visible. If the specialization
 * button is the current selection, RebuildGUI sends the special ability's header and description
 * to the selection panel as already upgraded and shows the property differences through
 * SoldierPropertyChangeIndicatorUI. Awake resolves the button and the sibling components and
 * subscribes to their events.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Soldier specialization screen GUI.
	/// </summary>
	[RequireComponent(typeof(SoldierPropertyChangeIndicatorUI))]
	[RequireComponent(typeof(BuildingScreenSkillSelection))]
	[RequireComponent(typeof(BaseUnityUIScreen))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SoldierSpecializationUI : ScreenComponentBase
	{
		private const string TAG = "SoldierSpecializationUI: ";
		
		
		#region Components
		private BuildingScreenSoldierSpecializationButton _Button;
		#endregion // Components
		
		
		#region Editor Fields
		[SerializeField]
		[DefaultSoldierDataHandlerFromScreen]
		private SoldierDataHandlerBase _SoldierData = null;

		[SerializeField]
		[RequiredComponentID(typeof(BuildingScreenSoldierSpecializationButton))]
		protected string _SpecializationButtonComponentID = "specialization_a_button";        

		#endregion // Editor Fields

		#region MonoBehaviour Methods
		
		protected void Awake()
		{
			UpdateComponentsWithID();

			// The button, screen and selection events are subscribed once in Awake, while the
			// building-level subscription follows visibility.
			_Button._OnClicked += OnSpecializationButtonClickedDelegate;

			base.Awake();

			var baseScreen = GetComponent<BaseUnityUIScreen>();
			baseScreen._OnScreenOpening += OnScreenOpening;
			baseScreen._OnScreenClosed += OnScreenClosed;

			_BuildingScreenSkillSelection = GetComponent<BuildingScreenSkillSelection>();

			_SoldierPropertyChangeIndicatorUI = GetComponent<SoldierPropertyChangeIndicatorUI>();   
			
			_BuildingScreenSkillSelection._OnSelectionChanged += OnSelectedGameObjectChanged;
		}

		#endregion // MonoBehaviour Methods
		
		#region Abstract Methods Implementations
		
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			// Matched by the -= in OnScreenBecameInvisible, so level changes are only tracked
			// while the screen is visible.
			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;

			RebuildGUI();

			UpdateSpecializationButtonAnimatorStates();
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
		}

		#endregion // Abstract Methods Implementations
		
		
		#region Private Methods
		private void UpdateComponentsWithID()
		{
			_Button = NewComponentsWithID.GetRegisteredComponent<BuildingScreenSoldierSpecializationButton>(_SpecializationButtonComponentID);
		}
		
		protected bool IsSpecializationSelected()
		{
			// A reference comparison through the interface, true only when the selection is this
			// exact button instance.
			return _BuildingScreenSkillSelection.SelectedObject == (ISelectableUI)_Button;
		}

		protected void RebuildGUI()
		{
			// When anything else is selected nothing is written, so the panel keeps whatever the
			// other selection put there.
			if (IsSpecializationSelected())
			{
				string specializationHeader = (string)_SoldierData._SpecialAbilityGuiData._Header;
				string specializationDescription = (string)_SoldierData._SpecialAbilityGuiData._Description;
				string upgradePriceString = string.Empty;
				
				// The state is fixed to AlreadyUpgraded, with a default SoftCurrency as the price
				// and an empty price string.
				BuildingScreenSkillSelection.UpgradeState upgradeState = BuildingScreenSkillSelection.UpgradeState.AlreadyUpgraded;
				
				_BuildingScreenSkillSelection.UpdateConfiguration(specializationHeader, specializationDescription, new SoftCurrency(), upgradeState, null, upgradePriceString);
				// Compares the current properties with CalculateSoldierProperties(); when the two
				// match, every change label goes blank.
				_SoldierPropertyChangeIndicatorUI.ShowPropertyChange(_SoldierData, _SoldierData.CalculateSoldierProperties());
			}
		}
		
		protected void UpdateSpecializationButtonAnimatorStates()
		{
			// The button is marked upgrade-active unconditionally, whatever the soldier's state.
			_Button.SetUpgradeActive(true);
		}

		private void OnSpecializationButtonClickedDelegate(BuildingScreenSelectableUpgradeButtonBase specializationButton)
		{
			// The selection is updated before the popup opens.
			_BuildingScreenSkillSelection.Select(specializationButton);
			
			InfoPopupManager.Get().OpenInfoPopupScreen(_SoldierData._SpecialAbilityGuiData, specializationButton.transform.GetRectTransform());
		}

		private void OnSelectedGameObjectChanged(ISelectableUI selectedObject)
		{
			RebuildGUI();
		}

		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}
		
		#endregion // Private Methods

		#region Private Fields

		private BuildingScreenSkillSelection _BuildingScreenSkillSelection;
		private SoldierPropertyChangeIndicatorUI _SoldierPropertyChangeIndicatorUI;

		#endregion
	}
}
