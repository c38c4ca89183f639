/*
 * Describes how one building stat changes between upgrade levels and formats that change for
 * display. The base values are scaled by the multiplier into a relative change or a previous
 * absolute value. FormatPropertyValue shows the change as a signed number, a percentage, or just a
 * sign, depending on _Format. Both the relative and absolute paths go through the optional
 * big-number formatter and their own localized wrapper string.
 */
using UnityEngine;
using System;

namespace Our
{
	public struct BuildingUpgradeGUIProperty
	{
		public enum Format
		{
			RelativeValue,
			PercentageToMax,
			PercentageFromCurrent,
			JustSign
		}

		[Serializable]
		public class Config
		{
			[SerializeField]
			public Sprite _Icon;

			[SerializeField]
			public Format _Format;

			[SerializeField]
			public bool _OverrideValueColor;

			[SerializeField]
			public Color _ValueColor;

            [SerializeField]
            public LocalisedString _PropertyName;

            [SerializeField]
            public bool _DisplayAbsoluteValue;

			[SerializeField]
			public bool _HideIfNotChanged;

			[SerializeField]
			public bool _UseBigNumberFormat;

			[SerializeField]
			public float _ValueMultiplier = 1.0f;

			[SerializeField]
			public LocalisedString _ValueFormatter = new LocalisedString();

			[SerializeField]
			public LocalisedString _AbsoluteValueFormatter = new LocalisedString();
		}

		const string TAG = "BuildingUpgradeGUIProperty: ";

		public Config _Configuration;
		public float _PreviousLevelBaseValue;
		public float _CurrentLevelBaseValue;
		public float _MaxLevelBaseValue;

		public float CalcRelativeValue()
		{
			// For example, previous 10, current 15 and multiplier 2 give 10.
			return (_CurrentLevelBaseValue - _PreviousLevelBaseValue) * _Configuration._ValueMultiplier;
		}

		public float CalcPreviousAbsoluteValue()
		{
			return _PreviousLevelBaseValue * _Configuration._ValueMultiplier;
		}

		public string CalcFormatedPreviousAbsoluteValue()
		{
			int value = Mathf.RoundToInt(CalcPreviousAbsoluteValue());
			return FormatAbsoluteValue(value);
		}

		public bool ShouldDisplay()
		{
			// With _HideIfNotChanged set, a change of about zero hides the property; with it
			// cleared, the property is always shown.
			return !_Configuration._HideIfNotChanged || (!Mathf.Approximately(this.CalcRelativeValue(), 0));
		}

		public string FormatPropertyValue()
		{
			string result;
			int value = Mathf.RoundToInt(this.CalcRelativeValue());

			switch(_Configuration._Format)
			{
			case Format.RelativeValue:
				{
					// Negative numbers already get their minus sign from the conversion, so a plus
					// is added only for zero and above.
					if(value >= 0)
					{
						result = "+" + FormatValue(value);
					}
					else
					{
						result = FormatValue(value);
					}
				}
				break;

			case Format.PercentageToMax:
				{
					// Uses the unscaled base values; for example, previous 10, current 15 and max
					// 50 give 10%. The plus sign still follows the scaled, rounded change.
					float percentage = (_CurrentLevelBaseValue - _PreviousLevelBaseValue) / _MaxLevelBaseValue;
					int roundedPercentage = Mathf.RoundToInt(percentage * 100);
					if(value >= 0)
					{
						result = "+" + FormatValue(roundedPercentage) + "%";
					}
					else
					{
						result = FormatValue(roundedPercentage) + "%";
					}
				}
				break;

			case Format.PercentageFromCurrent:
				{
					// Growth relative to the previous level, so 10 to 15 gives 50%. A previous
					// value of 0 is shown as 100%.
					float percentage = _PreviousLevelBaseValue == 0 ? 1.0f : (float)_CurrentLevelBaseValue / (float)_PreviousLevelBaseValue - 1.0f;
					int roundedPercentage = Mathf.RoundToInt(percentage * 100);
					if(value >= 0)
					{
						result = "+" + FormatValue(roundedPercentage) + "%";
					}
					else
					{
						result = FormatValue(roundedPercentage) + "%";
					}
				}
				break;

			case Format.JustSign:
				{
					// Uses the scaled change after rounding, so a change below 0.5 in size shows
					// as "0".
					result = value == 0 ? "0" : (value > 0 ? "+" : "-");
				}
				break;

			default:
				{
					Debug.LogError(TAG + "Unknown format: " + _Configuration._Format + "!");
					result = string.Empty;
				}
				break;
			}

			return result;
		}

		/// <summary>
		/// Percentages also pass through _ValueFormatter, so its pattern wraps the number before
		/// the "%" is appended.
		/// </summary>
		string FormatValue(int value)
		{
			string result = _Configuration._UseBigNumberFormat ? BigNumberValueFormatter.Get().Format(value) : value.ToString();

			if(_Configuration._ValueFormatter != null && !_Configuration._ValueFormatter.IsEmpty)
			{
				result = _Configuration._ValueFormatter.Format(result);
			}

			return result;
		}

		string FormatAbsoluteValue(int value)
		{
			string result = _Configuration._UseBigNumberFormat ? BigNumberValueFormatter.Get().Format(value) : value.ToString();

			if(_Configuration._AbsoluteValueFormatter != null && !_Configuration._AbsoluteValueFormatter.IsEmpty)
			{
				result = _Configuration._AbsoluteValueFormatter.Format(result);
			}

			return result;
		}
	}
}
