/*
 * Keeps track of one selected ISelectableUI item and fills a detail panel for it: a name, a
 * description, a cost, a button label and an upgrade button whose click runs the callback from the
 * latest configuration. Awake resolves the panel's UI elements by their IDs and Start hooks up the
 * button, so the panel must not be configured before Awake has run. Every selection change goes
 * through the SelectedObject setter, which switches the items' own highlight, and is reported
 * through _OnSelectionChanged. A listener can answer that event by calling UpdateConfiguration for
 * the same object to refill the panel that Select left empty.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenSkillSelection : MonoBehaviour
	{
		private const string TAG = "BuildingScreenSkillSelection: ";
		/// <summary>
		/// Upgrade status of the selected item. UpdateConfiguration turns it into the button's
		/// interactability and into one animator bool per value.
		/// </summary>
		public enum UpgradeState
		{
			CannotUpgrade,
			CanUpgrade,
			AlreadyUpgraded,
			IsUpgrading
		}

		/// <summary>
		/// Signature of _OnSelectionChanged. It receives the new selection, which is null after
		/// Unselect.
		/// </summary>
		public delegate void OnSelectionChangedDelegate(ISelectableUI selectedObject);
		public delegate void OnUpgradeDelegate();

		/// <summary>
		/// ID under which the button Animator is registered. An empty or null ID leaves the
		/// animator unset, and the animator bools are then never written.
		/// </summary>
		[RequiredComponentIDAttribute(typeof(Animator), true)]
		[SerializeField]
		private string _ButtonAnimatorComponentID = "button_animator";

		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		private string _SelectedSkillNameLabelComponentID = "selected_skill_name_label";

		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		private string _SelectedSkillDescriptionLabelComponentID = "selected_skill_description_label";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		private string _ChangeSkillButtonLabelComponentID = "change_skill_button_label";

		[RequiredComponentIDAttribute(typeof(Button), true)]
		[SerializeField]
		private string _ChangeSkillButtonComponentID = "change_skill_button";

		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		private string _ChangeSkillCostLabelComponentID = "change_skill_cost_label";

		/// <summary>
		/// Maps each UpgradeState value to one animator bool parameter. Awake binds it to the
		/// Animator, and UpdateConfiguration writes to it only when that animator exists.
		/// </summary>
		[Serializable]
		private class ButtonAnimatorControler : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _CannotUpgrade = new GUIAnimatorBoolProperty("cannot_upgrade");
			public GUIAnimatorBoolProperty _CanUpgrade = new GUIAnimatorBoolProperty("can_upgrade");
			public GUIAnimatorBoolProperty _AlreadyUpgraded = new GUIAnimatorBoolProperty("already_upgraded");
			public GUIAnimatorBoolProperty _IsUpgrading = new GUIAnimatorBoolProperty("is_upgrading");

			protected override void RegisterProperties()
			{
				AddProperty(_CannotUpgrade);
				AddProperty(_CanUpgrade);
				AddProperty(_AlreadyUpgraded);
				AddProperty(_IsUpgrading);
			}
		}

		[SerializeField]
		private ButtonAnimatorControler _ButtonAnimatorControler = new ButtonAnimatorControler();

		private Animator _ButtonAnimator;
		private Text _SelectedSkillNameLabel;
		private Text _SelectedSkillDescriptionLabel;
		private Text _ChangeSkillButtonLabel;
		private Button _ChangeSkillButton;
		private Text _ChangeSkillCostLabel;

		private NewRequiredComponentsWithID _NewComponentsWithID;

		public OnSelectionChangedDelegate _OnSelectionChanged;

		/// <summary>
		/// Callback for the upgrade button. UpdateConfiguration sets it and ClearGUI clears it, so
		/// a click between a selection change and the next configuration does nothing.
		/// </summary>
		private OnUpgradeDelegate _OnUpgrade;
		private ISelectableUI _SelectedObject;

		/// <summary>
		/// Fetches the component registry on this GameObject, adding one if it is absent, and
		/// caches it after the first access.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Looks up every panel element in the registry. Only the animator is optional; the other
		/// five are used later without null checks.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			if (_ButtonAnimatorComponentID.IsEmptyOrNull())
			{
				_ButtonAnimator = null;
			}
			else
			{
				_ButtonAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_ButtonAnimatorComponentID);
			}
			_SelectedSkillNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SelectedSkillNameLabelComponentID);
			_SelectedSkillDescriptionLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SelectedSkillDescriptionLabelComponentID);
			_ChangeSkillButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ChangeSkillButtonLabelComponentID);
			_ChangeSkillButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ChangeSkillButtonComponentID);
			_ChangeSkillCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ChangeSkillCostLabelComponentID);
		}

		public ISelectableUI SelectedObject
		{
			get { return _SelectedObject; }
			// Deselects the previous item before selecting the new one. Assigning the current item
			// again runs SetSelected(false) and then SetSelected(true) on it.
			private set
			{
				if (_SelectedObject != null)
				{
					_SelectedObject.SetSelected(false);
				}
				_SelectedObject = value;
				if (_SelectedObject != null)
				{
					_SelectedObject.SetSelected(true);
				}
			}
		}

		public bool IsSelected { get { return SelectedObject != null; } }

		/// <summary>
		/// Does nothing when the item is already selected. Otherwise it clears the panel, swaps the
		/// selection and raises the change event, which leaves the panel empty until
		/// UpdateConfiguration is called.
		/// </summary>
		public void Select(ISelectableUI newSelectedObject)
		{
			if (newSelectedObject != SelectedObject)
			{
				ClearGUI();
				SelectedObject = newSelectedObject;
				OnSelectionChanged();
			}
		}

		/// <summary>
		/// Forces a full selection cycle. With item X selected, listeners receive null and then X,
		/// and the panel is cleared twice. With nothing selected, both calls do nothing.
		/// </summary>
		public void Reselect()
		{
			ISelectableUI currentSelectedObject = SelectedObject;
			Unselect();
			Select(currentSelectedObject);
		}

		public void Select(
			ISelectableUI newSelectedObject,
			string upgradeName, string upgadeDescription,
			SoftCurrency softCurrencyCost,
			UpgradeState upgradeState,
			OnUpgradeDelegate upgradeCallback,
			string upgradeButtonLabel
		)
		{
			// This comparison is made before the assignment below, because afterwards the two
			// values would always match. The panel is cleared and reconfigured even when the same
			// item is passed again.
			bool callOnSelectionChanged = newSelectedObject != SelectedObject;
			ClearGUI();
			SelectedObject = newSelectedObject;
			UpdateConfiguration(newSelectedObject, upgradeName, upgadeDescription, softCurrencyCost, upgradeState, upgradeCallback, upgradeButtonLabel);
			if (callOnSelectionChanged)
			{
				OnSelectionChanged();
			}
		}

		public void Unselect()
		{
			Select(null);
		}

		/// <summary>
		/// Refuses, with an error log, to fill the panel for any object other than the current
		/// selection. The button is clickable only in the CanUpgrade state, with a callback and a
		/// selection. The four enum comparisons make exactly one animator bool true. Only the coin
		/// amount of the cost is shown.
		/// </summary>
		public void UpdateConfiguration(
			ISelectableUI newSelectedObject,
			string upgradeName, string upgadeDescription,
			SoftCurrency softCurrencyCost,
			UpgradeState upgradeState,
			OnUpgradeDelegate upgradeCallback,
			string upgradeButtonLabel
		)
		{
			if (newSelectedObject != SelectedObject)
			{
				Debug.LogError(TAG + "Cannot update gui: selected object is different from expected object.", gameObject);
				return;
			}
			_SelectedSkillNameLabel.text = upgradeName;
			_SelectedSkillDescriptionLabel.text = upgadeDescription;
			_ChangeSkillButton.interactable = upgradeState == UpgradeState.CanUpgrade && upgradeCallback != null && SelectedObject != null;
			_ChangeSkillButtonLabel.text = upgradeButtonLabel;
			_ChangeSkillCostLabel.text = softCurrencyCost._Coins.ToString();
			_OnUpgrade = upgradeCallback;

			if (_ButtonAnimator != null)
			{
				_ButtonAnimatorControler._CannotUpgrade.SetValue(upgradeState == UpgradeState.CannotUpgrade);
				_ButtonAnimatorControler._CanUpgrade.SetValue(upgradeState == UpgradeState.CanUpgrade);
				_ButtonAnimatorControler._AlreadyUpgraded.SetValue(upgradeState == UpgradeState.AlreadyUpgraded);
				_ButtonAnimatorControler._IsUpgrading.SetValue(upgradeState == UpgradeState.IsUpgrading);
			}
		}

		/// <summary>
		/// Configures the panel for whatever is currently selected, so the identity check in the
		/// other overload always passes.
		/// </summary>
		public void UpdateConfiguration(
			string upgradeName, string upgadeDescription,
			SoftCurrency softCurrencyCost,
			UpgradeState upgradeState,
			OnUpgradeDelegate upgradeCallback,
			string upgradeButtonLabel
		)
		{
			UpdateConfiguration(SelectedObject, upgradeName, upgadeDescription, softCurrencyCost, upgradeState, upgradeCallback, upgradeButtonLabel);
		}

		/// <summary>
		/// Components are resolved here so that Start, which subscribes to the button, finds them
		/// already set.
		/// </summary>
		protected void Awake()
		{
			UpdateComponentsWithID();
			if (_ButtonAnimator != null)
			{
				_ButtonAnimatorControler.Initialize(_ButtonAnimator);
			}
		}

		protected void Start()
		{
			_ChangeSkillButton.onClick.AddListener(OnUpgradeButtonClicked);
		}

		/// <summary>
		/// Resets the panel to empty texts, a cost of zero and no callback, so the previous item's
		/// upgrade can no longer be triggered.
		/// </summary>
		private void ClearGUI()
		{
			_SelectedSkillNameLabel.text = string.Empty;
			_SelectedSkillDescriptionLabel.text = string.Empty;
			_ChangeSkillButton.interactable = false;
			_ChangeSkillButtonLabel.text = string.Empty;
			_ChangeSkillCostLabel.text = 0.ToString();
			_OnUpgrade = null;
		}

		private void OnSelectionChanged()
		{
			if (_OnSelectionChanged != null)
			{
				_OnSelectionChanged(SelectedObject);
			}
		}

		/// <summary>
		/// Click handler added in Start. It runs the callback from the latest configuration, if
		/// there is one.
		/// </summary>
		private void OnUpgradeButtonClicked()
		{
			if (_OnUpgrade != null)
			{
				_OnUpgrade();
			}
		}


	}
}
