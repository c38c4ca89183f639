/*
 * Holds one building stat value with its display settings and turns it into text. The value is
 * scaled by the multiplier, rounded to an int, passed through the big-number formatter if that is
 * enabled, and then wrapped by the localized format string if one is set.
 */
using UnityEngine;
using System;

namespace Our
{
	public struct BuildingGUIProperty
	{
        [Serializable]
		public class Config
		{
            [SerializeField]
            public Sprite _Icon;

            [SerializeField]
            public bool _UseBigNumberFormat;

            [SerializeField]
            public LocalisedString _Name = new LocalisedString();

            [SerializeField]
            public LocalisedString _ValueFormatter = new LocalisedString();

            [SerializeField]
            public float _ValueMultiplier = 1.0f;
        }

		const string TAG = "BuildingGUIProperty: ";

		public Config _Config;

		float _Value;

		public BuildingGUIProperty(float value, Config config)
		{
			_Value = value;
			_Config = config;
		}

		public string FormatValue()
		{
			// Rounding happens after scaling. For example, a value of 2.4 with a multiplier of 10
			// gives 24.
			int roundedValue = Mathf.RoundToInt(_Value * _Config._ValueMultiplier);

			// When _UseBigNumberFormat is set, this needs the BigNumberValueFormatter singleton to
			// have run Awake already.
			string formatedValue = _Config._UseBigNumberFormat ? BigNumberValueFormatter.Get().Format(roundedValue) : roundedValue.ToString();

			if (!_Config._ValueFormatter.IsEmpty)
				formatedValue = _Config._ValueFormatter.Format(formatedValue);
			return formatedValue;
		}
    }
}
