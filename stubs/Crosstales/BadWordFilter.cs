// Stand-in for Crosstales Bad Word Filter's BadWordFilter: finds the words of its providers in a text, whole words
// without regard to case for left-to-right languages, anywhere in the text for right-to-left ones.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
	public class BadWordFilter
	{
		private readonly List<BadWordProvider> _ProvidersLTR;
		private readonly List<BadWordProvider> _ProvidersRTL;

		public BadWordFilter(List<BadWordProvider> providersLTR, List<BadWordProvider> providersRTL, string replaceChars)
		{
			_ProvidersLTR = providersLTR ?? new List<BadWordProvider>();
			_ProvidersRTL = providersRTL ?? new List<BadWordProvider>();
		}

		/// <summary>Ready once every provider is there (their lists are in memory).</summary>
		public bool Ready()
		{
			foreach (var p in _ProvidersLTR) if (p == null) return false;
			foreach (var p in _ProvidersRTL) if (p == null) return false;
			return true;
		}

		public List<string> GetAll(string text)
		{
			var found = new List<string>();
			if (string.IsNullOrEmpty(text)) return found;
			foreach (var provider in _ProvidersLTR) Collect(text, provider, @"\b", found);
			foreach (var provider in _ProvidersRTL) Collect(text, provider, string.Empty, found);
			return found;
		}

		private static void Collect(string text, BadWordProvider provider, string boundary, List<string> found)
		{
			foreach (var word in provider.Words)
			{
				if (string.IsNullOrEmpty(word)) continue;
				foreach (Match m in Regex.Matches(text, boundary + Regex.Escape(word) + boundary, RegexOptions.IgnoreCase))
				{
					if (!found.Contains(m.Value)) found.Add(m.Value);
				}
			}
		}
	}
}
