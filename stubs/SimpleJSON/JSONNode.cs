// Stands in for SimpleJSON's JSONNode (the community JSON library, namespace SimpleJSON): only the members the
// cloud library calls, over a Newtonsoft.Json token. As in SimpleJSON, a missing key gives an empty node
// (Count 0, AsBool false, text null).
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly JToken _Token;

		internal JSONNode(JToken token)
		{
			_Token = token;
		}

		public JSONNode this[string key]
		{
			get { return new JSONNode(_Token is JObject o ? o[key] : null); }
		}

		public int Count
		{
			get { return _Token is JContainer c ? c.Count : 0; }
		}

		public IEnumerable<JSONNode> Children
		{
			get
			{
				if (_Token is JContainer c)
					foreach (JToken t in c is JObject o ? o.PropertyValues() : c.Children())
						yield return new JSONNode(t);
			}
		}

		public bool AsBool
		{
			get
			{
				string text = this;
				return bool.TryParse(text, out bool value) ? value : !string.IsNullOrEmpty(text);
			}
		}

		public static implicit operator string(JSONNode node)
		{
			if (node == null || node._Token == null || node._Token.Type == JTokenType.Null)
				return null;
			return node._Token is JValue v ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : node._Token.ToString(Formatting.None);
		}
	}
}
