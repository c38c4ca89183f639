/*
 * Fills the cover-specific part of the military base building info screen: the cover and
 * cover-type sprites, the skin description, and a standard-or-elite status shown as text and as
 * one of two indicator objects. Widgets are looked up once in Awake by their serialized component
 * IDs. RebuildGUI first lets the base class refresh, then fills these widgets only when the
 * assigned building data handler is a cover handler. The data-change hooks only call into the base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	public class MilitaryBaseBuildingInfoCover : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoCover: ";
		private const bool CheckForErrors = true;
		
		private Image _CoverImage = null;
		private Image _CoverTypeImage = null;
		private Text _CoverStatusText = null;
		private Transform _CoverStandardStatusIndicator = null;
		private Transform _CoverEliteStatusIndicator = null;
		private Text _CoverSkinDescriptionText = null;

		
		[RequiredComponentID(typeof(Image), true)]
		[SerializeField]
		protected string _CoverImageComponentID = "cover_image";
		[SerializeField, RequiredComponentID(typeof(Image), true)]
		protected string _CoverTypeImageComponentID = "cover_type_image";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _CoverStatusTextComponentID = "cover_status_text";
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _CoverStandardStatusIndicatorComponentID = "cover_standard_status_indicator";
		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		protected string _CoverEliteStatusIndicatorComponentID = "cover_elite_status_indicator";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		protected string _CoverSkinDescriptionTextComponentID = "cover_skin_description_text";

		[SerializeField]
		private LocalisedString _StandardStatusString = new LocalisedString("SOLDIER_STATUS_STANDARD");
		[SerializeField]
		private LocalisedString _EliteStatusString = new LocalisedString("SOLDIER_STATUS_ELITE");


		/// <summary>
		/// Each widget reference is fetched from the registered-component lookup under its
		/// serialized ID. Awake calls this, so the IDs have to match registered components before
		/// the object wakes.
		/// </summary>
		void UpdateComponentsWithID()
		{
			_CoverImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverImageComponentID);
			_CoverTypeImage = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverTypeImageComponentID);
			_CoverStatusText = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverStatusTextComponentID);
			_CoverStandardStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_CoverStandardStatusIndicatorComponentID);
			_CoverEliteStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_CoverEliteStatusIndicatorComponentID);
			_CoverSkinDescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverSkinDescriptionTextComponentID);
		}
		
		
		/// <summary>
		/// The 'as' cast gives null when the current handler is not a cover handler.
		/// CoverDataHandler dereferences it without a check, so read it only after a null test like
		/// the one in RebuildGUI.
		/// </summary>
		public ICoverBuildingDataHandler CoverBuildingDataHandler	{ get { return BuildingDataHandler as ICoverBuildingDataHandler; } }
		public CoverDataHandlerBase CoverDataHandler { get { return CoverBuildingDataHandler.CoverDataHandler; } }
		
		public override void RebuildGUI()
		{
			base.RebuildGUI();

			if(CoverBuildingDataHandler != null)
			{
				// One elite flag drives three widgets. For example, with false the status text
				// uses the standard string, the standard indicator is shown and the elite one is
				// hidden. Exactly one indicator is visible after each rebuild.
				bool eliteStatus = CoverDataHandler.SkillTree.EliteStatusUnlocked;

				_CoverImage.sprite = CoverDataHandler.CoverSprite;
				_CoverTypeImage.sprite = CoverDataHandler.CoverTypeSprite;
				_CoverStatusText.text = eliteStatus ? _EliteStatusString : _StandardStatusString;
				_CoverStandardStatusIndicator.gameObject.SetActive(!eliteStatus);
				_CoverEliteStatusIndicator.gameObject.SetActive(eliteStatus);
				_CoverSkinDescriptionText.text = CoverDataHandler.CoverSkinDescription;
			}
		}

		protected void Awake()
		{
			// Component references are resolved before base.Awake runs, so the fields are already
			// set by the time the base setup executes.
			UpdateComponentsWithID();
			base.Awake();
		}
		
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();

			if(BuildingDataHandler != null)
			{

			}
		}
		
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(BuildingDataHandler != null)
			{
				
			}
		}
	}
}
