/*
 * Shows one upgrade property: the name, an icon, an integer relative value with its formatted
 * string, and optionally the previous absolute value. Initialize pushes this data into the base
 * indicator and then shows or hides the row as the data asks. Awake captures the base class's
 * value color as the default, which replaces the initial green.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class MilitaryBaseBuildingUpgradePropertyGUI : IntegerValueIndicatorWithStatusAndIconUI
	{
		private const string TAG = "MilitaryBaseBuildingUpgradePropertyGUI: ";
		private const bool CheckForErrors = true;
	

		private Text _PropertyNameText = null;
		private Text _PropertyValueText = null;
		
		
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		protected string _PropertyNameTextComponentID = "property_name_text";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _PropertyValueTextComponentID = "property_value_text";

		private Color _DefaultValueColor = Color.green;


		void UpdateComponentsWithID()
		{
			_PropertyNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_PropertyNameTextComponentID);
			_PropertyValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_PropertyValueTextComponentID);
		}

		public void Initialize(BuildingUpgradeGUIProperty upgradePropertyData)
		{
			// The relative value is rounded to an integer, then cast back to int for SetValue. For
			// example, 12.6 becomes 13. Mathf.RoundToInt picks the even neighbour for halves, so
			// 2.5 becomes 2.
			float   value       = Mathf.RoundToInt(upgradePropertyData.CalcRelativeValue());
			string  valueString = upgradePropertyData.FormatPropertyValue();
			Sprite  icon        = upgradePropertyData._Configuration._Icon;
			// The configured color is used only when the override flag is set. Otherwise the color
			// captured in Awake is used.
			Color   valueColor  = !upgradePropertyData._Configuration._OverrideValueColor ? 
										_DefaultValueColor : 
										upgradePropertyData._Configuration._ValueColor;

			Initialize(icon);
			SetValue((int)value, valueString, true);
			ValueColor = valueColor;
			_PropertyNameText.text = upgradePropertyData._Configuration._PropertyName;
			// The previous absolute value is shown only when the config asks for it; otherwise the
			// text is cleared to an empty string.
			_PropertyValueText.text = !upgradePropertyData._Configuration._DisplayAbsoluteValue ? 
										string.Empty : 
										upgradePropertyData.CalcFormatedPreviousAbsoluteValue();

			// Visibility is set last, so a hidden row still holds the current data.
			gameObject.SetActive(upgradePropertyData.ShouldDisplay());
		}
		

		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
			
			// Read after base.Awake, so the default is whatever color the base setup leaves on the
			// indicator.
			_DefaultValueColor = ValueColor;
		}
	}
}
