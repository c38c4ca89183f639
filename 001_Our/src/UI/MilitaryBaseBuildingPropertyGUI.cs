/*
 * Displays one building property row with a name, an icon and a formatted value. The row's data is
 * a BuildingGUIProperty value stored boxed in the base Data. Widgets are resolved in Awake, and
 * RebuildGUI fills them from the property's config.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	public class MilitaryBaseBuildingPropertyGUI : GuiDataComponentBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoProperty: ";
		private const bool CheckForErrors = true;
		
		
		private Text _PropertyNameText = null;
		private Image _PropertyIconImage = null;
		private Text _PropertyValueText = null;

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		protected string _PropertyNameTextComponentID = "property_name_text";
		[SerializeField, RequiredComponentID(typeof(Image), true)]
		protected string _PropertyIconImageComponentID = "property_icon_image";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _PropertyValueTextComponentID = "property_value_text";

		void UpdateComponentsWithID()
		{
			_PropertyNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_PropertyNameTextComponentID);
			_PropertyIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_PropertyIconImageComponentID);
			_PropertyValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_PropertyValueTextComponentID);
		}
		
		/// <summary>
		/// Unboxes Data as a nullable value. Value throws if Data is null or not a
		/// BuildingGUIProperty, so it is read only after the Data check in RebuildGUI.
		/// </summary>
		public BuildingGUIProperty BuildingGUIProperty { get { return (Data as BuildingGUIProperty?).Value; } }
		
		public override bool CheckDataValidity(object data)
		{
			// Accepts only a boxed BuildingGUIProperty; null or any other type gives false.
			return (data as BuildingGUIProperty?).HasValue;
		}
		
		protected override void RebuildGUI()
		{
			// When Data is null, the widgets keep their previous contents.
			if(Data != null)
			{
				_PropertyNameText.text = BuildingGUIProperty._Config._Name;
				_PropertyIconImage.sprite = BuildingGUIProperty._Config._Icon;
				_PropertyValueText.text = BuildingGUIProperty.FormatValue();
			}
		}

		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
		}
	}
}
