/*
 * Shows, for each soldier property, the signed difference between the soldier's current values and
 * a proposed set of new values, coloring gains and losses with the colors from a
 * BuildingScreenData asset. Awake resolves six text labels by component ID. Callers then use
 * ShowPropertyChange to display the differences, or ClearPropertyChange to blank every label. A
 * zero difference leaves its label empty, so only the properties that change are visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Indicates if there are changes in soldier properties before performing successfull upgrade up to the next level.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SoldierPropertyChangeIndicatorUI : ScreenComponentBase
	{
		private const string TAG = "SoldierPropertyChangeIndicatorUI: ";
		private const bool CheckForErrors = true;
		
		
		#region Components
		private Text _HealthValueChangeLabel;
		private Text _DamageValueChangeLabel;
		private Text _ArmorValueChangeLabel;
		private Text _MovementSpeedValueChangeLabel;
		private Text _RangeValueChangeLabel;
		private Text _CommandPointsValueChangeLabel;
		
		#endregion // Components
		
		
		#region Editor Fields
		/// <summary>
		/// Supplies the positive and negative label colors; it is read only for nonzero changes, so
		/// it must be assigned before any nonzero change is shown.
		/// </summary>
		[SerializeField]
		[AssetReferenceWithCreateButton]
		private BuildingScreenData _BuildingScreenData = null;

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _HealthValueChangeLabelComponentID = "health_value_change_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]        
		protected string _DamageValueChangeLabelComponentID = "damage_value_change_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _ArmorValueChangeLabelComponentID = "armor_value_change_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		protected string _MovementSpeedValueChangeLabelComponentID = "movement_speed_value_change_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]        
		protected string _RangeValueChangeLabelComponentID = "range_value_change_label";

		[SerializeField]
		[RequiredComponentID(typeof(Text))]        
		protected string _CommandPointsValueChangeLabelComponentID = "command_points_value_change_label";

		#endregion // Editor Fields
		
		#region MonoBehaviour Methods
		
		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();
		}
		
		#endregion // MonoBehaviour Methods
		
		#region API
		/// <summary>
		/// Each difference is new minus current. For example, health going from 120 to 150 shows
		/// "+30" in the positive color, and armor going from 5 to 3 shows "-2" in the negative
		/// color.
		/// </summary>
		public void ShowPropertyChange(SoldierDataHandlerBase soldierData, SoldierDataHandlerBase.SoldierProperties newProperties)
		{
			SoldierDataHandlerBase.SoldierProperties oldProperties = soldierData.CurrentSoldierProperties;

			// The overload of FormatModifierProperty is chosen by the static type of each
			// difference, int or float.
			FormatModifierProperty(newProperties._Health - oldProperties._Health, _HealthValueChangeLabel);
			FormatModifierProperty(newProperties._Damage - oldProperties._Damage, _DamageValueChangeLabel);
			FormatModifierProperty(newProperties._Armor - oldProperties._Armor, _ArmorValueChangeLabel);
			FormatModifierProperty(newProperties._MovementSpeed - oldProperties._MovementSpeed, _MovementSpeedValueChangeLabel);
			FormatModifierProperty(newProperties._DamageOverDistance.MaxRange - oldProperties._DamageOverDistance.MaxRange, _RangeValueChangeLabel);
			FormatModifierProperty(newProperties._CommandPointsCost - oldProperties._CommandPointsCost, _CommandPointsValueChangeLabel);
		}

		/// <summary>
		/// The int 0 takes the empty-text branch for every label; the label colors are left as they
		/// were.
		/// </summary>
		public void ClearPropertyChange()
		{
			FormatModifierProperty(0, _HealthValueChangeLabel);
			FormatModifierProperty(0, _DamageValueChangeLabel);
			FormatModifierProperty(0, _ArmorValueChangeLabel);
			FormatModifierProperty(0, _MovementSpeedValueChangeLabel);
			FormatModifierProperty(0, _RangeValueChangeLabel);
			FormatModifierProperty(0, _CommandPointsValueChangeLabel);
		}
		#endregion // API
		
		
		#region Private Methods
		private void UpdateComponentsWithID()
		{
			_HealthValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealthValueChangeLabelComponentID);
			_DamageValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageValueChangeLabelComponentID);
			_ArmorValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ArmorValueChangeLabelComponentID);
			_MovementSpeedValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MovementSpeedValueChangeLabelComponentID);
			_RangeValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RangeValueChangeLabelComponentID);
			_CommandPointsValueChangeLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueChangeLabelComponentID);
		}

		protected void FormatModifierProperty(int propertyChange, Text propertyChangeLabel)
		{
			// Zero clears the text but keeps the previous color; the next nonzero change sets the
			// color again.
			if (propertyChange == 0)
			{
				propertyChangeLabel.text = string.Empty;
			}
			else if (propertyChange > 0)
			{
				// Positive values get an explicit plus sign; negative values already carry their
				// minus sign from formatting.
				propertyChangeLabel.text = "+{0}".Format_(propertyChange);
				propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
			}
			else if (propertyChange < 0)
			{
				propertyChangeLabel.text = "{0}".Format_(propertyChange);
				propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
			}
		}

		protected void FormatModifierProperty(float propertyChange, Text propertyChangeLabel)
		{
			// Mathf.Approximately treats a tiny float leftover, such as one from subtracting
			// nearly equal values, as no change. A small nonzero value still passes, though: 0.04
			// is formatted by "0.#" as "+0".
			if (Mathf.Approximately(propertyChange, 0f))
			{
				propertyChangeLabel.text = string.Empty;
			}
			else if (propertyChange > 0f)
			{
				propertyChangeLabel.text = "+{0:0.#}".Format_(propertyChange);
				propertyChangeLabel.color = _BuildingScreenData._PositivePropertyValueChangeColor;
			}
			else if (propertyChange < 0f)
			{
				propertyChangeLabel.text = "{0:0.#}".Format_(propertyChange);
				propertyChangeLabel.color = _BuildingScreenData._NegativePropertyValueChangeColor;
			}
		}
		
		#endregion // Private Methods
	}
}
