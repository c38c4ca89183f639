using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Indicator of a property with a progress bar and the change of its value; its values may be
	/// unset (a property the shown item does not have).
	/// </summary>
	public class PropertyIndicatorWithProgressAndValueChange : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// A property value, or no value.
		/// </summary>
		public struct Value
		{
			public static readonly Value _NoValue = new Value();

			private float _Value;
			private bool _IsSet;

			public bool IsSet
			{
				get { return _IsSet; }
			}

			public static implicit operator Value(float value)
			{
				Value result = new Value();
				result._Value = value;
				result._IsSet = true;
				return result;
			}

			public static implicit operator float(Value value)
			{
				return value._Value;
			}

			/// <summary>
			/// The smaller of the two set values; an unset one is ignored.
			/// </summary>
			public Value Min(Value other)
			{
				if (!other.IsSet) {
					return this;
				}
				return !IsSet || other._Value < _Value ? other : this;
			}

			/// <summary>
			/// The greater of the two set values; an unset one is ignored.
			/// </summary>
			public Value Max(Value other)
			{
				if (!other.IsSet) {
					return this;
				}
				return !IsSet || other._Value > _Value ? other : this;
			}

		}

		#endregion // Types

		#region Constants -> Private

		private const string TAG = "PropertyIndicatorWithProgressAndValueChange: ";

		#endregion // Constants -> Private
	}
}
