using System;

namespace Our
{
	public static class StringExtensions
	{
		#region Constant and Static Fields
		static private readonly string TAG = "StringExtensions: ";
		#endregion


		#region Public / Instance Methods
		//! allows null check.
		public static bool IsEmptyOrNull(this string text)
		{
			return string.IsNullOrEmpty(text);
		}


		/// <summary>
		/// string.Format called on the format itself; with no arguments the format is returned as it
		/// is, so a text holding braces is never parsed.
		/// </summary>
		public static string Format_(this string format, params object[] args)
		{
			if (format == null || args == null || args.Length == 0)
				return format;

			return string.Format(format, args);
		}
		#endregion
	}
}
