/*
 * Fills the soldier part of the building info screen: the soldier sprite, a standard-or-elite
 * status shown as text and as one of two indicators, and the special ability's icon, name and
 * description. Widgets are resolved once in Awake from their serialized component IDs. RebuildGUI
 * refreshes the base class first and then fills these widgets only when the current building data
 * handler is a soldier building handler. The data-change hooks only forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	public class MilitaryBaseBuildingInfoSoldier : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoSoldier: ";
		private const bool CheckForErrors = true;
		
		
		private Image _SoldierImage = null;
		private Text _SoldierStatusText = null;
		private Transform _SoldierStandardStatusIndicator = null;
		private Transform _SoldierEliteStatusIndicator = null;
		private Image _SoldierTalentImage = null;
		private Text _SoldierTalentNameText = null;
		private Text _SoliderTalentDescriptionText = null;
		
		[RequiredComponentID(typeof(Image), true)]
		[SerializeField]
		protected string _SoldierImageComponentID = "soldier_image";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _SoldierStatusTextComponentID = "soldier_status_text";
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _SoldierStandardStatusIndicatorComponentID = "soldier_standard_status_indicator";
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _SoldierEliteStatusIndicatorComponentID = "soldier_elite_status_indicator";
		[SerializeField, RequiredComponentID(typeof(Image), true)]
		protected string _SoldierTalentImageComponentID = "soldier_talent_image";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _SoldierTalentNameTextComponentID = "soldier_talent_name_text";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _SoliderTalentDescriptionTextComponentID = "soldier_talent_description_text";
		[SerializeField]
		private LocalisedString _StandardStatusString = new LocalisedString("SOLDIER_STATUS_STANDARD");
		
		[SerializeField]
		private LocalisedString _EliteStatusString = new LocalisedString("SOLDIER_STATUS_ELITE");
		
		
		
		/// <summary>
		/// Looks up every widget under its serialized ID. An ID that does not match a registered
		/// component of the expected type leaves that field unresolved, and RebuildGUI uses the
		/// fields without checks.
		/// </summary>
		void UpdateComponentsWithID()
		{
			_SoldierImage = NewComponentsWithID.GetRegisteredComponent<Image>(_SoldierImageComponentID);
			_SoldierStatusText = NewComponentsWithID.GetRegisteredComponent<Text>(_SoldierStatusTextComponentID);
			_SoldierStandardStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_SoldierStandardStatusIndicatorComponentID);
			_SoldierEliteStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_SoldierEliteStatusIndicatorComponentID);
			_SoldierTalentImage = NewComponentsWithID.GetRegisteredComponent<Image>(_SoldierTalentImageComponentID);
			_SoldierTalentNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_SoldierTalentNameTextComponentID);
			_SoliderTalentDescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_SoliderTalentDescriptionTextComponentID);
		}
		
		
		
		/// <summary>
		/// Gives null when the assigned handler does not implement the soldier interface. That is
		/// the test RebuildGUI uses before touching any soldier data.
		/// </summary>
		public ISoldierBuildingDataHandler SoldierBuildingDataHandler	{ get { return BuildingDataHandler as ISoldierBuildingDataHandler; } }
		/// <summary>
		/// No null check is done here, so reading it while a non-soldier handler is assigned
		/// dereferences null.
		/// </summary>
		public SoldierDataHandlerBase SoldierDataHandler { get { return SoldierBuildingDataHandler.SoldierDataHandler; } }
		
		public override void RebuildGUI()
		{
			base.RebuildGUI();

			if(SoldierBuildingDataHandler != null)
			{
				// The skill tree's elite flag is read once so that the text and both indicators
				// agree. True shows the elite string and only the elite indicator; false shows the
				// standard string and only the standard indicator.
				bool eliteStatus = SoldierDataHandler.SkillTree.EliteStatusUnlocked;

				// The standard sprite is used whatever the elite status is.
				_SoldierImage.sprite = SoldierDataHandler.SoldierStandardSprite;
				_SoldierStatusText.text = eliteStatus ? _EliteStatusString : _StandardStatusString;
				_SoldierStandardStatusIndicator.gameObject.SetActive(!eliteStatus);
				_SoldierEliteStatusIndicator.gameObject.SetActive(eliteStatus);
				// The icon, the header and the description all come from the same special-ability
				// GUI data on the soldier handler.
				_SoldierTalentImage.sprite = SoldierDataHandler._SpecialAbilityGuiData._HeaderIcon;
				_SoldierTalentNameText.text = SoldierDataHandler._SpecialAbilityGuiData._Header;
				_SoliderTalentDescriptionText.text = SoldierDataHandler._SpecialAbilityGuiData._Description;
			}
		}

		protected void Awake()
		{
			// Widgets are resolved before base.Awake, so the fields are set before the base class
			// starts.
			UpdateComponentsWithID();
			base.Awake();
		}
		
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			
			if(SoldierBuildingDataHandler != null)
			{
			}
		}
		
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(SoldierBuildingDataHandler != null)
			{

			}
		}
	}
}
