/*
 * Fills the workshop's emplacement panel from an EmplacementDataHandlerBase and sends its two
 * button clicks to that emplacement's Upgrade and InstantFinishUpgrade. RebuildGUI chooses what
 * the upgrade labels show from the upgrade state and sets which buttons can be pressed. The panel
 * listens to the emplacement's level-changed and upgrade-started events, and both call
 * DataChanged. These handlers move from old to new data around each data change and are removed on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// The workshop's panel of the selected emplacement: name, level, description, the upgrade's
	/// time and cost, and the buttons that upgrade it or finish its running upgrade for hard
	/// currency.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class EmplacementGuiData : GuiDataComponentBase
	{
		#region Constants -> Private

		private const string TAG = "EmplacementGuiData: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _ContentComponentID = "selected_emplacement_content";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _NameLabelComponentID = "emplacement_name_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _LevelLabelComponentID = "emplacement_level_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _DescriptionLabelComponentID = "emplacement_description_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _UpgradeTimeLabelComponentID = "upgrade_time_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _UpgradeCostLabelComponentID = "upgrade_cost_label";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _UpgradeButtonComponentID = "upgrade_emplacement_button";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _InstantFinishButtonComponentID = "instant_finish_button";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private Button _UpgradeButton;
		/// <summary>
		/// Kept from Awake, where their click listeners are added once; the labels are looked up
		/// again on every rebuild.
		/// </summary>
		private Button _InstantFinishButton;

		#endregion // Fields -> Private

		#region Properties -> Public

		public EmplacementDataHandlerBase EmplacementDataHandler
		{
			get { return Data as EmplacementDataHandlerBase; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public override bool CheckDataValidity(object data)
		{
			// Null is accepted, so the panel can be left without an emplacement.
			return data == null || data is EmplacementDataHandlerBase;
		}

		/// <summary>
		/// The panel's content is shown only while an emplacement is selected.
		/// </summary>
		public void SetSelected(bool selected)
		{
			GetRegisteredComponentWithID<Transform>(_ContentComponentID).gameObject.SetActive(selected);
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void RebuildGUI()
		{
			EmplacementDataHandlerBase emplacement = EmplacementDataHandler;
			// Without an emplacement nothing is rewritten, and the labels keep the previous
			// emplacement's text.
			if (emplacement == null) {
				return;
			}

			GetRegisteredComponentWithID<Text>(_NameLabelComponentID).text = emplacement.EmplacementName;
			GetRegisteredComponentWithID<Text>(_LevelLabelComponentID).text = emplacement.CurrentLevel.ToString();
			GetRegisteredComponentWithID<Text>(_DescriptionLabelComponentID).text = emplacement.EmplacementDescription;

			Text upgradeTimeLabel = GetRegisteredComponentWithID<Text>(_UpgradeTimeLabelComponentID);
			Text upgradeCostLabel = GetRegisteredComponentWithID<Text>(_UpgradeCostLabelComponentID);

			if (emplacement.IsUpgrading()) {
				// While upgrading: the remaining time cut to whole seconds (59.8 becomes 59), and
				// the hard-currency price of finishing now.
				upgradeTimeLabel.text = TimeUtils.FormatStaticTime((int)emplacement.UpgradeTimer.GetRemainingTimeSecons());
				upgradeCostLabel.text = emplacement.CalcInstantFinishUpgradeCostHC().ToString();
			}
			else if (!emplacement.IsAtMaxLevel) {
				// Not upgrading and below max level: the next level's upgrade time and its coin
				// cost.
				EmplacementDataHandlerBase.EmplacementLevelDataBase nextLevel = emplacement.GetNextLevelEmplacementData();
				upgradeTimeLabel.text = TimeUtils.FormatStaticTime(nextLevel._UpgradeTime);
				upgradeCostLabel.text = nextLevel._UpgradeCost._SoftCurrencyCost._Coins.ToString();
			}
			else {
				// At max level there is no upgrade to describe, so both labels are cleared.
				upgradeTimeLabel.text = string.Empty;
				upgradeCostLabel.text = string.Empty;
			}

			// Button states are set in all three cases, from the emplacement's own checks.
			_UpgradeButton.interactable = emplacement.CanUpgrade();
			_InstantFinishButton.interactable = emplacement.CanInstantFinishUpgrade();
		}

		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			// Unhooks from the old emplacement while Data still holds it.
			Subscribe(false);
		}

		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			Subscribe(true);
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			base.Awake();

			_UpgradeButton = GetRegisteredComponentWithID<Button>(_UpgradeButtonComponentID);
			_InstantFinishButton = GetRegisteredComponentWithID<Button>(_InstantFinishButtonComponentID);

			_UpgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
			_InstantFinishButton.onClick.AddListener(OnInstantFinishButtonClicked);
		}

		protected void OnDestroy()
		{
			// Removes the handlers from the current emplacement so it stops calling this destroyed
			// panel.
			Subscribe(false);
			base.OnDestroy();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void Subscribe(bool subscribe)
		{
			EmplacementDataHandlerBase emplacement = EmplacementDataHandler;
			if (emplacement == null) {
				return;
			}

			// Both handlers are removed first, so calling with true again never adds a second
			// copy; false only removes them.
			emplacement._OnEmplacementLevelChanged -= OnEmplacementLevelChanged;
			emplacement._OnEmplacementStartedUpgrade -= OnEmplacementStartedUpgrade;

			if (subscribe) {
				emplacement._OnEmplacementLevelChanged += OnEmplacementLevelChanged;
				emplacement._OnEmplacementStartedUpgrade += OnEmplacementStartedUpgrade;
			}
		}

		private void OnUpgradeButtonClicked()
		{
			// No refresh happens here; the panel updates when the emplacement raises its
			// upgrade-started or level-changed event.
			EmplacementDataHandler.Upgrade();
		}

		private void OnInstantFinishButtonClicked()
		{
			EmplacementDataHandler.InstantFinishUpgrade();
		}

		private void OnEmplacementLevelChanged(int newLevel, int oldLevel)
		{
			// The level values are not used; this change goes through DataChanged, as an upgrade
			// start does.
			DataChanged();
		}

		private void OnEmplacementStartedUpgrade()
		{
			DataChanged();
		}

		#endregion // Methods -> Private
	}
}
