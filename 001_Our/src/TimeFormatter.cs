using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Turns a number of seconds into text such as "1h 05m": the largest non-zero unit first, then as
	/// many smaller units as _UnitsCount allows. The unit formats are set in the inspector.
	/// </summary>
	[Serializable]
	public class TimeFormatter
	{
		#region Constant and Static Fields
		private const string TAG = "TimeFormatter: ";

		private const int _SecondsPerMinute = 60;
		private const int _SecondsPerHour = 60 * _SecondsPerMinute;
		private const int _SecondsPerDay = 24 * _SecondsPerHour;

		private static readonly TimeFormatter _DefaultFormatter = new TimeFormatter();
		#endregion


		#region Inspector
		[SerializeField] private string _DaysFormat = "{0}d";
		[SerializeField] private string _HoursFormat = "{0}h";
		[SerializeField] private string _MinutesFormat = "{0:00}m";
		[SerializeField] private string _SecondsFormat = "{0:00}s";
		[SerializeField] private string _Separator = " ";
		[SerializeField] private int _UnitsCount = 2;
		#endregion


		#region Public / Instance Methods
		//! Partial seconds are rounded up, so a countdown shows 0 only when it is over.
		public string Format(float seconds)
		{
			return Format(Mathf.CeilToInt(Mathf.Max(seconds, 0f)));
		}


		public string Format(int seconds)
		{
			seconds = Mathf.Max(seconds, 0);

			int[] values = { seconds / _SecondsPerDay, (seconds % _SecondsPerDay) / _SecondsPerHour, (seconds % _SecondsPerHour) / _SecondsPerMinute, seconds % _SecondsPerMinute };
			string[] formats = { _DaysFormat, _HoursFormat, _MinutesFormat, _SecondsFormat };

			// The first non-zero unit; zero time shows zero seconds.
			int first = 0;
			while (first < values.Length - 1 && values[first] == 0)
				first++;

			string result = string.Empty;
			for (int i = first; i < values.Length && i < first + Mathf.Max(_UnitsCount, 1); i++)
			{
				// The first unit shown has no leading zero.
				if (i == first)
					result = formats[i].Replace("{0:00}", "{0}").Format_(values[i]);
				else
					result += _Separator + formats[i].Format_(values[i]);
			}

			return result;
		}


		/// <summary>
		/// Puts the time into the localised string of the key as its {0}; an escaped {{0}} in that string
		/// is left as {0} for a second formatting by the caller.
		/// </summary>
		public static string FormatFromLocString(string locKey, int seconds)
		{
			return Localisation.Get().GetString(locKey, _DefaultFormatter.Format(seconds));
		}
		#endregion
	}
}
