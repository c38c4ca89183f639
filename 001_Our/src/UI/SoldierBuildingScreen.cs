/*
 * Shows the building screen for one soldier type and its elite status. OpenSoldierScreen loads the
 * screen asynchronously, and OpenScreen then stores the soldier data before opening.
 * SetSoldierData moves the elite-unlock subscription from the old data to the new. It also passes
 * the data to each GuiDataComponentBase on this GameObject that accepts it. Closing and destroying
 * set the data back to null. The elite label and purchase button follow the skill tree; a click
 * asks it to unlock elite status, and its event refreshes them.
 */
namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.Serialization;



	public class SoldierBuildingScreen : BuildingScreenBase, IComponentWithGameDataWithSkillTree
	{
		private const string TAG = "SoldierBuildingScreen: ";

		// Internal
		private Text _BuildingCapacityLabel;
		private Text _EliteStatusLabel;
		private Button _PurchaseEliteStatusButton;

		private Text _UnitName;
		private Image _UnitImage;
		private Image _UnitSpecialAbilityIcon;

		private GuiDataComponentBase[] _SoldierDataUI;

		// UI
		[SerializeField, RequiredComponentID(typeof(Text), includeInactive: true)]
		protected string _BuildingCapacityComponentID = "building_capacity_label";
		[SerializeField, RequiredComponentID(typeof(Text), includeInactive: true)]
		protected string _EliteStatusLabelComponentID = "elite_status_label";
		[SerializeField, RequiredComponentID(typeof(Button), includeInactive: true)]
		protected string _PurchaseEliteStatusButtonComponentID = "purchase_elite_status_button";

		[SerializeField, RequiredComponentID(typeof(Text), includeInactive: true)]
		protected string _UnitNameTextComponentID = "unit_name_text";
		[FormerlySerializedAs("_UnitImageTextComponentID"), SerializeField, RequiredComponentID(typeof(Image), includeInactive: true)]
		protected string _UnitImageComponentID = "unit_image";
		[SerializeField, RequiredComponentID(typeof(Image), includeInactive: true)]
		protected string _UnitSpecialAbilityIconComponentID = "unit_spec_ability_icon";
		

		// IComponentWithGameDataWithSkillTree
		IGameDataWithSkillTree IComponentWithGameDataWithSkillTree.GameDataWithSkillTree
		{
			get
			{
				return this.SoldierData;
			}
		}


		/// <summary>
		/// The capacity label, elite label and purchase button are always looked up. The unit name,
		/// image and ability icon are looked up only when their IDs are not empty, and stay null
		/// otherwise, which RebuildGUI checks.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_BuildingCapacityLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingCapacityComponentID);
			_EliteStatusLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(_EliteStatusLabelComponentID);
			_PurchaseEliteStatusButton = this.NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseEliteStatusButtonComponentID);

			if (!_UnitNameTextComponentID.IsEmptyOrNull())
			{
				_UnitName = this.NewComponentsWithID.GetRegisteredComponent<Text>(_UnitNameTextComponentID);
			}

			if (!_UnitImageComponentID.IsEmptyOrNull())
			{
				_UnitImage = this.NewComponentsWithID.GetRegisteredComponent<Image>(_UnitImageComponentID);
			}
			
			if (!_UnitSpecialAbilityIconComponentID.IsEmptyOrNull())
			{
				_UnitSpecialAbilityIcon = this.NewComponentsWithID.GetRegisteredComponent<Image>(_UnitSpecialAbilityIconComponentID);
			}
		}


		public string SoldierGameDataTypeID
		{
			get
			{
				return this.SoldierData.GameDataTypeID;
			}
		}

		public SoldierDataHandlerBase SoldierData
		{
			get;
			private set;
		}

		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get
			{
				// Uses as, so a found building that is not a MilitaryBaseBuilding gives null.
				return MilitaryBaseBuildingBase.Find(this.BuildingDataBase) as MilitaryBaseBuilding;
			}
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get
			{
				return this.SoldierData.BuildingDataHandler;
			}
		}

		public override BuildingInfoDataEliteStatus BuildingInfoEliteStatus
		{
			get
			{
				return this.SoldierData.SkillTree.EliteStatusUnlocked ? BuildingInfoDataEliteStatus.Elite : BuildingInfoDataEliteStatus.Standard;
			}
		}

		public static RuntimeScreenReference<SoldierBuildingScreen> Get()
		{
			return RuntimeScreenReference<SoldierBuildingScreen>.DefaultId();
		}

		public static void OpenSoldierScreen(SoldierDataHandlerBase soldierData)
		{
			Get().LoadAsync((screen) =>
			{
				screen.OpenScreen(soldierData);
			});
		}

		public void OpenScreen(SoldierDataHandlerBase soldierData)
		{
			SetSoldierData(soldierData);

			this.OpenScreen();
		}

		/// <summary>
		/// Always closes and reports true.
		/// </summary>
		public bool TryCloseScreen()
		{
			CloseScreen();
			return true;
		}

		protected void SetSoldierData(SoldierDataHandlerBase soldierData)
		{
			// Unsubscribing before the swap stops an earlier soldier's skill tree from refreshing
			// this screen.
			if (this.SoldierData != null)
			{
				this.SoldierData.SkillTree._OnEliteStatusUnlocked -= this.OnEliteStatusUnlocked;
			}

			this.SoldierData = soldierData;

			if (this.SoldierData != null)
			{
				this.SoldierData.SkillTree._OnEliteStatusUnlocked += this.OnEliteStatusUnlocked;
			}

			if (soldierData != null)
			{
				// Relies on _SoldierDataUI, which Awake fills; components that reject the data are
				// skipped.
				for (int i = 0; i < _SoldierDataUI.Length; ++i)
				{
					GuiDataComponentBase component = _SoldierDataUI[i];
					if (component.CheckDataValidity(soldierData))
					{
						component.SetData(soldierData);
					}
				}
			}
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();

			if (_UnitName != null)
			{
				_UnitName.text = SoldierData.SoldierName;
			}

			if (_UnitImage != null)
			{
				SoldierData.FullBodyImage.LoadAsyncToImage(_UnitImage);
			}

			// Without a highlighted sprite the icon keeps whatever sprite it already had.
			if (_UnitSpecialAbilityIcon != null
			&& SoldierData._SpecialAbilityGuiData._HighlightedSprite != null)
			{
				_UnitSpecialAbilityIcon.sprite = SoldierData._SpecialAbilityGuiData._HighlightedSprite;
			}

			if (_BuildingCapacityLabel != null)
			{
				_BuildingCapacityLabel.text = SoldierData.SoldierCapacity.ToString();
			}
			
			this.UpdateEliteStatusRelatedGUI();
		}

		protected void UpdateEliteStatusRelatedGUI()
		{
			// An unlocked elite status shows the SOLDIER_STATUS_ELITE string, and the button is
			// interactable only while CanUnlockEliteStatus returns true.
			_EliteStatusLabel.text = Localisation.Get().GetString(this.SoldierData.SkillTree.EliteStatusUnlocked ? "SOLDIER_STATUS_ELITE" : "SOLDIER_STATUS_STANDARD");
			_PurchaseEliteStatusButton.interactable = this.SoldierData.SkillTree.CanUnlockEliteStatus();
		}

		protected override void OnBeginOpening()
		{
			// Only logs the error; opening continues.
			if (this.SoldierData == null)
			{
				Debug.LogError("SoldierBuildingScreen: Opening soldier screen with empty soldier data!");
			}
			base.OnBeginOpening();
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			// Clearing after closing also removes the elite-unlock subscription.
			SetSoldierData(null);
		}

		protected override void OnCloseScreenButtonClicked()
		{
			TryCloseScreen();
		}

		protected override void Awake()
		{
			// The ID lookups run before base.Awake, and the data components are collected after
			// it.
			UpdateComponentsWithID();

			base.Awake();
			_SoldierDataUI = this.gameObject.GetComponents<GuiDataComponentBase>();
		}

		protected void Start()
		{
			base.Start();

			_PurchaseEliteStatusButton.onClick.AddListener(this.OnPurchaseEliteStatusButtonClicked);
		}

		protected void OnDestroy()
		{
			SetSoldierData(null);
			base.OnDestroy();
		}

		private void OnEliteStatusUnlocked()
		{
			this.UpdateEliteStatusRelatedGUI();
		}

		private void OnPurchaseEliteStatusButtonClicked()
		{
			this.SoldierData.SkillTree.UnlockEliteStatus();
		}
	}
}
