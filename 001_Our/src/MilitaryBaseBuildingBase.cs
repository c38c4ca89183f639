using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Our.UI;

namespace Our
{
	/// <summary>
	/// A building on the military base, bound to its data handler: it shows the visual of its
	/// current level, opens the shared building actions panel (MilitaryBaseBuildingActions) when
	/// clicked, and reports the start and the end of its upgrades. Only one building has the
	/// actions panel at a time.
	/// </summary>
	public abstract class MilitaryBaseBuildingBase : MonoBehaviour, IPointerClickHandler
	{
		#region Types

		/// <summary>
		/// What the building looks like at one level; index 0 is the not built state.
		/// </summary>
		[Serializable]
		public class UpgradeLevel
		{
			public GameObject Visual;
		}

		#endregion // Types

		#region Constants -> Private

		private const string TAG = "MilitaryBaseBuildingBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private List<UpgradeLevel> _UpgradeLevels = new List<UpgradeLevel>();

		/// <summary>
		/// Optional label over the building with its name and level.
		/// </summary>
		[SerializeField]
		private Text _LevelLabel;

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public event Action _OnUpgradeStarted;
		public event Action _OnUpgradeFinished;

		#endregion // Fields -> Public

		#region Fields -> Protected

		protected static MilitaryBaseBuildingBase _CurrentlyActiveBuilding;

		#endregion // Fields -> Protected

		#region Properties -> Public

		public static MilitaryBaseBuildingBase CurrentlyActiveBuilding
		{
			get { return _CurrentlyActiveBuilding; }
		}

		public abstract BuildingDataHandlerBase BaseBuildingData { get; }

		public List<UpgradeLevel> UpgradeLevels
		{
			get { return _UpgradeLevels; }
		}

		public int CurrentLevel
		{
			get { return BaseBuildingData.BuildingLevel; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		/// <summary>
		/// The building on the base bound to the given data handler (from the base's registry), or null.
		/// </summary>
		public static MilitaryBaseBuildingBase Find(BuildingDataHandlerBase buildingData)
		{
			return MilitaryBaseBuildings.Get().Find(buildingData);
		}

		/// <summary>
		/// Closes the actions panel; no building is active afterwards.
		/// </summary>
		public static void DeactivateBuildingUI()
		{
			_CurrentlyActiveBuilding = null;

			if (MilitaryBaseBuildingActions.Get() != null) {
				MilitaryBaseBuildingActions.Get().CloseScreen();
			}
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		public abstract void OnClick(BaseEventData data);

		public void OnPointerClick(PointerEventData data)
		{
			OnClick(data);
		}

		/// <summary>
		/// Opens the actions panel for this building; false while a restrictive screen is open (the
		/// panel is not shown then).
		/// </summary>
		public bool ActivateBuildingUI()
		{
			if (MilitaryBaseBuildingActions.Get() == null || RestrictiveScreensWatcher.Get().IsRestrictiveScreenOpened) {
				return false;
			}

			DeactivateBuildingUI();

			_CurrentlyActiveBuilding = this;
			MilitaryBaseBuildingActions.Get().OpenScreen();
			return true;
		}

		/// <summary>
		/// The first level's commander level requirement is not met.
		/// </summary>
		public bool IsLockedByCommanderLevel()
		{
			return BaseBuildingData.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel > GameData.Get().PlayerDataHandler.Level;
		}

		public bool CanBeUpgraded()
		{
			return BaseBuildingData.CanUpgradeBuildingLevel() && BuildingDataHandlerBase.CanStartBuildingUpgrade();
		}

		public void StartUpgrade()
		{
			BaseBuildingData.UpgradeBuilingLevel();
		}

		/// <summary>
		/// Writes the building's level to the save and the save to the device.
		/// </summary>
		public void SaveBuildingState()
		{
			GameSaveController.Get().SetInt(BaseBuildingData.BuildingLevelSaveKey, CurrentLevel);
			GameSaveController.Get().SerializeToLocalStorage();
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected abstract void OnUpgradeStarted();

		protected abstract void OnUpgradeFinished();

		/// <summary>
		/// The parts of the actions panel are looked up by ID in the panel's hierarchy.
		/// </summary>
		protected void SetBuildingActionsUIGameObjectActive(string componentID, bool active)
		{
			GetActionsUIComponent<Transform>(componentID).gameObject.SetActive(active);
		}

		protected void SetBuildingActionsButtonInteractable(string componentID, bool interactable)
		{
			GetActionsUIComponent<Button>(componentID).interactable = interactable;
		}

		protected void SetBuildingActionsUIText(string componentID, string localisationKey)
		{
			GetActionsUIComponent<Text>(componentID).text = Localisation.Get().GetString(localisationKey);
		}

		/// <summary>
		/// Replaces the button's callbacks; null leaves it without one.
		/// </summary>
		protected void SetOnClickCallback(string componentID, Action callback)
		{
			Button button = GetActionsUIComponent<Button>(componentID);
			button.onClick.RemoveAllListeners();

			if (callback != null) {
				button.onClick.AddListener(() => callback());
			}
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void Awake()
		{
			MilitaryBaseBuildings.Get().Register(this);
			BaseBuildingData._OnBuildingUpgrading += OnBuildingUpgrading;
			BaseBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;

			// A click on the ground closes the actions panel.
			GroundUICollider ground = GroundUICollider.Get();
			if (ground != null) {
				ground._OnGroundColliderClicked -= DeactivateBuildingUI;
				ground._OnGroundColliderClicked += DeactivateBuildingUI;
			}

			UpdateVisual();
		}

		protected virtual void OnDestroy()
		{
			MilitaryBaseBuildings.Get().Unregister(this);
			BaseBuildingData._OnBuildingUpgrading -= OnBuildingUpgrading;
			BaseBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;

			if (_CurrentlyActiveBuilding == this) {
				_CurrentlyActiveBuilding = null;
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private T GetActionsUIComponent<T>(string componentID) where T : Component
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<T>(MilitaryBaseBuildingActions.Get(), componentID);
		}

		/// <summary>
		/// Shows the visual of the current level (the highest one for levels above it) and the label.
		/// </summary>
		private void UpdateVisual()
		{
			int shownLevel = Mathf.Min(CurrentLevel, _UpgradeLevels.Count - 1);

			for (int i = 0; i < _UpgradeLevels.Count; ++i) {
				if (_UpgradeLevels[i].Visual != null) {
					_UpgradeLevels[i].Visual.SetActive(i == shownLevel);
				}
			}

			if (_LevelLabel != null) {
				_LevelLabel.text = BaseBuildingData.BuildingName + " " + CurrentLevel;
			}
		}

		private void OnBuildingUpgrading(float remainingSeconds)
		{
			OnUpgradeStarted();

			if (_OnUpgradeStarted != null) {
				_OnUpgradeStarted();
			}
		}

		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			UpdateVisual();
			OnUpgradeFinished();

			if (_OnUpgradeFinished != null) {
				_OnUpgradeFinished();
			}
		}

		#endregion // Methods -> Private
	}
}
