/*
 * Shows one soldier type's hospital state on screen: Awake resolves optional labels, icons,
 * buttons and an Animator by their registered IDs, and RebuildGUI fills them from the
 * SoldierDataHandlerBase set as Data. The icons, name, lock state, healing info and injured counts
 * all come from that soldier. Events from the soldier's building, the soldier data and the
 * hospital handler trigger partial or full refreshes. They are subscribed while the parent screen
 * is visible and detached before the data changes, so handlers are removed from the soldier they
 * were added to. Clicks on the soldier buttons are forwarded through _OnSoldierButtonClicked with
 * whatever soldier is current at click time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Our.UI;
using System;
using System.Collections.Generic;


namespace Our.UI
{
	/// <summary>
	/// Unity adds a NewRequiredComponentsWithID to the GameObject if one is missing when this
	/// component is added.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenHospitalSoldierIndicator : GuiDataComponentBase
	{
		private const string TAG = "BuildingScreenHospitalSoldierIndicator: ";
		
	////////////////////////////////////
	// Members
	////////////////////////////////////

		public delegate void OnSoldierButtonClickedDelegate(SoldierDataHandlerBase soldierData);

		/// <summary>
		/// Filled in Awake from _AnimatorComponentID. While it is null, every write to
		/// _AnimatorController (selection, lock state, injured count) is skipped.
		/// </summary>
		[NonSerialized]
		public Animator _Animator;

		[SerializeField]
		[RequiredComponentID(typeof(Animator), true)]
		private string _AnimatorComponentID = "soldier_animator";

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _SoldierNameLabelComponentID = "soldier_name_label";
		
		[RequiredComponentID(typeof(Image), true)]
		[SerializeField]
		private string _SoldierIconComponentID = "soldier_icon";
		
		/// <summary>
		/// An empty ID means this part is not looked up at all. The matching field keeps its
		/// initial value, and RebuildGUI skips it.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		private string _InjuredSoldierIconComponentID = string.Empty;
		
		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		private string _InjuredSoldierBigIconComponentID = string.Empty;

		private Text _SoldierNameLabel;
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _InjuredNotHealedSoldiersCountLabelComponentID = "injured_not_healed_soldiers_count_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _WoundedSoldiersStatusLabelComponentID = string.Empty;

		/// <summary>
		/// FormerlySerializedAs lets values saved under the old field name load into this field.
		/// </summary>
		[RequiredComponentID(typeof(Button), true)]
		[FormerlySerializedAs("_OpenSoldierScreenButtonComponentID")]
		[SerializeField]
		private string _SoldierButtonComponentID = "soldier_button";
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _HealingTimeLabelComponentID = "healing_time_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _HealingCostCoinsTextComponentID = string.Empty;
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _HealingBonusLabelComponentID = "healing_bonus_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _RequiredPlayerLevelToUnlockComponentID = string.Empty;

		/// <summary>
		/// The lists start empty rather than null, so RebuildGUI and Awake can test them even when
		/// their ID is empty. When the ID is set, GetRegisteredComponents replaces the list.
		/// </summary>
		private List<Image> _SoldierIcons = new List<Image>();
		private List<Image> _InjuredSoldierIcons = new List<Image>();
		private List<Image> _InjuredSoldierBigIcons = new List<Image>();
		private Text _InjuredNotHealedSoldiersCountLabel;
		private Text _WoundedSoldiersStatusLabel;
		private List<Button> _SoldierButtons = new List<Button>();
		private Text _HealingTimeLabel;
		private Text _HealingCostCoinsText;
		private Text _HealingBonusLabel;
		private Text _RequiredPlayerLevelToUnlock;
		
		
		/// <summary>
		/// Wraps three animator parameters, each named by its constructor argument.
		/// RegisterProperties adds them so that Initialize(_Animator) in Awake can bind them to the
		/// Animator.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty  _IsLocked = new GUIAnimatorBoolProperty("is_locked");
			public GUIAnimatorBoolProperty  _IsSelected = new GUIAnimatorBoolProperty("is_selected");
			public GUIAnimatorIntProperty	_InjuredSoldiersCount = new GUIAnimatorIntProperty("injured_soldiers_count");

			protected override void RegisterProperties()
			{
				this.AddProperty(_IsLocked);
				this.AddProperty(_IsSelected);
				this.AddProperty(_InjuredSoldiersCount);
			}
		}


		////////////////////////////////////
		// Editor panel members
		////////////////////////////////////

		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		/// <summary>
		/// Chosen in UpdateInjuredSoldiersGUI when the injured count is non-zero; the zero version
		/// below is chosen otherwise. Both are formatted with (injured count, soldier capacity).
		/// </summary>
		[SerializeField]
		private LocalisedString _WoundedSoldiersStatusString = new LocalisedString();
		[SerializeField]
		private LocalisedString _ZeroWoundedSoldiersStatusString = new LocalisedString();
	
	////////////////////////////////////
	// Members
	////////////////////////////////////
	
		public OnSoldierButtonClickedDelegate  _OnSoldierButtonClicked;









	////////////////////////////////////
	// Methods
	////////////////////////////////////

		protected void UpdateComponentsWithID()
		{
			// Each reference is resolved only for a non-empty ID. With an empty ID the field stays
			// null (or an empty list), which the rest of the class treats as "part not present".
			if (!_AnimatorComponentID.IsEmptyOrNull())
			{
				_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			}
			if (!_SoldierNameLabelComponentID.IsEmptyOrNull())
			{
				_SoldierNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SoldierNameLabelComponentID);
			}
			if (!_SoldierIconComponentID.IsEmptyOrNull())
			{
				_SoldierIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_SoldierIconComponentID);
			}
			if (!_InjuredSoldierIconComponentID.IsEmptyOrNull())
			{
				_InjuredSoldierIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_InjuredSoldierIconComponentID);
			}
			if (!_InjuredSoldierBigIconComponentID.IsEmptyOrNull())
			{
				_InjuredSoldierBigIcons = NewComponentsWithID.GetRegisteredComponents<Image>(_InjuredSoldierBigIconComponentID);
			}
			if (!_InjuredNotHealedSoldiersCountLabelComponentID.IsEmptyOrNull())
			{
				_InjuredNotHealedSoldiersCountLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InjuredNotHealedSoldiersCountLabelComponentID);
			}
			if (!_WoundedSoldiersStatusLabelComponentID.IsEmptyOrNull())
			{
				_WoundedSoldiersStatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_WoundedSoldiersStatusLabelComponentID);
			}
			if (!_SoldierButtonComponentID.IsEmptyOrNull())
			{
				// Like the icon lists, this list starts empty, so with an empty ID it stays
				// empty; UpdateTutorialImportantButton iterates it without a check.
				_SoldierButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_SoldierButtonComponentID);
			}
			if (!_HealingTimeLabelComponentID.IsEmptyOrNull())
			{
				_HealingTimeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingTimeLabelComponentID);
			}
			if (!_HealingCostCoinsTextComponentID.IsEmptyOrNull())
			{
				_HealingCostCoinsText = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingCostCoinsTextComponentID);
			}
			if (!_HealingBonusLabelComponentID.IsEmptyOrNull())
			{
				_HealingBonusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealingBonusLabelComponentID);
			}
			if (!_RequiredPlayerLevelToUnlockComponentID.IsEmptyOrNull())
			{
				_RequiredPlayerLevelToUnlock = NewComponentsWithID.GetRegisteredComponent<Text>(_RequiredPlayerLevelToUnlockComponentID);
			}
		}

		/// <summary>
		/// The `as` cast yields null when no data is set or Data is some other type. RebuildGUI and
		/// both subscription helpers then do nothing.
		/// </summary>
		public SoldierDataHandlerBase SoldierData
		{
			get { return Data as SoldierDataHandlerBase; }
		}

		/// <summary>
		/// Drives the is_selected bool on the animator; without an animator the call has no effect.
		/// </summary>
		public void SetSelected(bool selected)
		{
			if (_Animator != null)
			{
				_AnimatorController._IsSelected.SetValue(selected);
			}
		}

		/// <summary>
		/// Subscribes whenever the screen appears, so a visible indicator follows live soldier and
		/// hospital changes.
		/// </summary>
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
		
			this.SubscribeDelegates();
		}

		/// <summary>
		/// Detaching here stops hidden indicators from rebuilding on game events.
		/// </summary>
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			
			this.UnsubscribeDelegates();
		}

		//------------------------------------------------------------------------
		protected override void OnBeforeDataChange()
		{
			// Must run while SoldierData still points to the old soldier. UnsubscribeDelegates
			// uses it to find the handlers to detach, and after the change the old soldier's
			// events could no longer be reached.
			base.OnBeforeDataChange();
			
			// Outside play mode no subscriptions are made, so there is nothing to detach.
			if (Application.isPlaying)
			{
				this.UnsubscribeDelegates();
			}
		}

		//------------------------------------------------------------------------
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if (Application.isPlaying)
			{
				// A hidden screen is not subscribed here; OnScreenBecameVisible will subscribe it
				// later.
				if (this.ParentScreen.IsVisible)
				{
					this.SubscribeDelegates();
				}
			}
		}
		
		//------------------------------------------------------------------------
		protected override void RebuildGUI()
		{
			// Without soldier data nothing is touched, and the previous texts and sprites stay as
			// they were.
			if (this.SoldierData != null)
			{
				if (!_SoldierIcons.IsEmptyOrNull())
				{
					_SoldierIcons.ForEach(icon => icon.sprite = this.SoldierData.SoldierProfileSprite);
				}
				if (!_InjuredSoldierIcons.IsEmptyOrNull())
				{
					_InjuredSoldierIcons.ForEach(icon => icon.sprite = this.SoldierData.InjuredSoldierSprite);
				}
				if (!_InjuredSoldierBigIcons.IsEmptyOrNull())
				{
					_InjuredSoldierBigIcons.ForEach(icon => icon.sprite = this.SoldierData.InjuredSoldierBigSprite);
				}
				if (_RequiredPlayerLevelToUnlock != null)
				{
					// Shows the commander level required by the first level of this soldier's
					// building.
					_RequiredPlayerLevelToUnlock.text = this.SoldierData.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel.ToString();
				}
				if (_SoldierNameLabel != null)
				{
					_SoldierNameLabel.text = this.SoldierData.SoldierName;
				}
				if (_Animator != null)
				{
					// The indicator animates as locked while the soldier's building is not built.
					_AnimatorController._IsLocked.SetValue(!this.SoldierData.BuildingDataHandler.IsBuildingBuilt);
				}
				
				// Healing info is refreshed first, then the injured counts. Both rely on
				// SoldierData being non-null, which the check above ensures.
				this.UpdateHealingInfoGUI();
				this.UpdateInjuredSoldiersGUI();
			}
		}
		
		protected void UpdateInjuredSoldiersGUI()
		{
			if (_Animator != null)
			{
				// The count is recalculated on each call and drives the animator's int parameter.
				// The count label below recalculates it again.
				_AnimatorController._InjuredSoldiersCount.SetValue(this.SoldierData.CalcInjuredNotHealedSoldiersCount());
			}
			if (_InjuredNotHealedSoldiersCountLabel != null)
			{
				_InjuredNotHealedSoldiersCountLabel.text = this.SoldierData.CalcInjuredNotHealedSoldiersCount().ToString();
			}
			if (_WoundedSoldiersStatusLabel != null)
			{
				// This status uses InjuredSoldiers, not the injured-not-healed count used above.
				int injuredSoldiersCount = this.SoldierData.InjuredSoldiers;
				int soldierCapacity = this.SoldierData.SoldierCapacity;
				// Example: 0 injured with capacity 10 formats the zero string with (0, 10); 3
				// injured formats the wounded string with (3, 10).
				if (injuredSoldiersCount == 0)
				{
					_WoundedSoldiersStatusLabel.text = _ZeroWoundedSoldiersStatusString.Format(injuredSoldiersCount, soldierCapacity);
				}
				else
				{
					_WoundedSoldiersStatusLabel.text = _WoundedSoldiersStatusString.Format(injuredSoldiersCount, soldierCapacity);
				}
			}
		}

		public void UpdateTutorialImportantButton()
		{
			// For each soldier button with a TutorialImportantButtonUIComponent, the ID becomes
			// "button_heal_" plus the name of the button's parent GameObject. A parent named
			// "soldier_a" gives "button_heal_soldier_a". Buttons without that component are
			// skipped.
			foreach (Button button in this._SoldierButtons)
			{
				TutorialImportantButtonUIComponent tutorialImportantButtonUIComponent = button.GetComponent<TutorialImportantButtonUIComponent>();
				if (tutorialImportantButtonUIComponent != null)
				{
					tutorialImportantButtonUIComponent.ID = "button_heal_" + tutorialImportantButtonUIComponent.gameObject.transform.parent.gameObject.name;
				}
			}
		}

		protected void UpdateHealingInfoGUI()
		{
			// Time and cost are shown only once the soldier is created; otherwise these labels
			// keep their previous text. TimeUtils.FormatStaticTime formats the hospital's heal
			// time for this soldier.
			if (_HealingTimeLabel != null && this.SoldierData.IsSoldierCreated)
			{
				HospitalBuildingDataHandler hospitalDataHandler = GameData.Get().HospitalDataHandler;
				int remainingTime = hospitalDataHandler.CalcCurrentSoldierHealTime(this.SoldierData);
				
				_HealingTimeLabel.text = TimeUtils.FormatStaticTime(remainingTime);
			}
			// Shows the coin part of the heal cost from the soldier's current properties.
			if (_HealingCostCoinsText != null && this.SoldierData.IsSoldierCreated)
			{
				_HealingCostCoinsText.text = this.SoldierData.CurrentSoldierProperties._HealCost._SoftCurrencyCost._Coins.ToString();
			}
			if (_HealingBonusLabel != null)
			{
				// The PERCENTAGE_BONUS string is formatted with the fixed value 0.
				_HealingBonusLabel.text = Localisation.Get().GetString("PERCENTAGE_BONUS", 0);
			}
		}
		
		/// <summary>
		/// The lookups must come before animator initialization and button hookup, because both
		/// read fields filled by UpdateComponentsWithID. Button listeners are added once here, not
		/// on subscription, so they survive data changes.
		/// </summary>
		protected void Awake()
		{
			base.Awake();
			
			this.UpdateComponentsWithID();
			
			if (_Animator != null)
			{
				_AnimatorController.Initialize(_Animator);
			}
			
			if (!_SoldierButtons.IsEmptyOrNull())
			{
				_SoldierButtons.ForEach(b => b.onClick.AddListener(this.OnSoldierButtonClicked));
			}
		}

		private void SubscribeDelegates()
		{
			if (this.SoldierData != null)
			{
				// Detaching first keeps a single registration when subscription happens twice, for
				// example on becoming visible and again after a data change.
				this.UnsubscribeDelegates();
				
				this.SoldierData.BuildingDataHandler._OnBuildingLevelChanged += this.OnSoldierBuildingLevelChanged;
				this.SoldierData._OnInjuredSoldiersCountChanged += this.OnInjuredSoldiersCountChanged;
				// The hospital events fire for all soldiers. The handlers below filter them by
				// GameDataTypeID.
				GameData.Get().HospitalDataHandler._OnSoldierStartHealing += this.OnSoldierStartHealing;
				GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += this.OnSoldierFinishedHealing;
				GameData.Get().HospitalDataHandler._OnBuildingLevelChanged += this.OnHospitalBuildingLevelChanged;
			}
		}

		private void UnsubscribeDelegates()
		{
			if (this.SoldierData != null)
			{
				// This mirrors SubscribeDelegates exactly. It only detaches correctly while
				// SoldierData is the same soldier that was subscribed.
				this.SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= this.OnSoldierBuildingLevelChanged;
				this.SoldierData._OnInjuredSoldiersCountChanged -= this.OnInjuredSoldiersCountChanged;
				GameData.Get().HospitalDataHandler._OnSoldierStartHealing -= this.OnSoldierStartHealing;
				GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing -= this.OnSoldierFinishedHealing;
				GameData.Get().HospitalDataHandler._OnBuildingLevelChanged -= this.OnHospitalBuildingLevelChanged;
			}
		}

	////////////////////////////////////
	// Callbacks
	////////////////////////////////////
		private void OnSoldierButtonClicked()
		{
			if (_OnSoldierButtonClicked != null)
			{
				_OnSoldierButtonClicked(this.SoldierData);
			}
		}

		/// <summary>
		/// A level change of the soldier's own building can change lock state and required level,
		/// so the whole indicator is rebuilt.
		/// </summary>
		private void OnSoldierBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			this.RebuildGUI();
		}

		private void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
		{
			this.UpdateInjuredSoldiersGUI();
		}

		private void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			// bedIndex is ignored, and only events for this soldier's type refresh the counts.
			if (soldierGameDataTypeID == this.SoldierData.GameDataTypeID)
			{
				this.UpdateInjuredSoldiersGUI();
			}
		}

		private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			if (soldierGameDataTypeID == this.SoldierData.GameDataTypeID)
			{
				this.UpdateInjuredSoldiersGUI();
			}
		}

		private void OnHospitalBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			// A hospital level change triggers the same full rebuild, including healing time and
			// cost.
			this.RebuildGUI();
		}
	}
}
