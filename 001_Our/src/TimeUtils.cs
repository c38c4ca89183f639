using System;
using UnityEngine;

namespace Our
{
	public static class TimeUtils
	{
		#region Constant and Static Fields
		static private readonly string TAG = "TimeUtils: ";

		private const long _SecondsPerDay = 24 * 60 * 60;

		private static readonly DateTime _UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly TimeFormatter _DynamicFormatter = new TimeFormatter();
		#endregion


		#region Public / Instance Methods
		public static double CalcCurrentUnixTimestamp()
		{
			return CalcUnixTimestamp(DateTime.UtcNow);
		}


		//! Seconds since 1970-01-01 UTC; a local time is converted to UTC first.
		public static double CalcUnixTimestamp(DateTime time)
		{
			return (time.ToUniversalTime() - _UnixEpoch).TotalSeconds;
		}


		//! The unix timestamp of the UTC midnight that starts the day of the given timestamp.
		public static long CalcUTCMiddnight(long unixTimestamp)
		{
			return unixTimestamp - (((unixTimestamp % _SecondsPerDay) + _SecondsPerDay) % _SecondsPerDay);
		}


		//! A clock: "1:05:09", or "5:09" under an hour. Partial seconds are rounded up.
		public static string FormatStaticTime(float seconds)
		{
			return FormatStaticTime(Mathf.CeilToInt(Mathf.Max(seconds, 0f)));
		}


		public static string FormatStaticTime(int seconds)
		{
			seconds = Mathf.Max(seconds, 0);
			int hours = seconds / 3600;
			int minutes = (seconds % 3600) / 60;

			if (hours > 0)
				return "{0}:{1:00}:{2:00}".Format_(hours, minutes, seconds % 60);

			return "{0}:{1:00}".Format_(minutes, seconds % 60);
		}


		//! A countdown: the two largest units, e.g. "1h 05m" or "12s".
		public static string FormatDynamicTime(float seconds)
		{
			return _DynamicFormatter.Format(seconds);
		}
		#endregion
	}
}
