// Stands in for SimpleJSON's JSON class (the community JSON library, namespace SimpleJSON): Parse hands the text
// to Newtonsoft.Json. A C string's terminating NUL after the text is ignored.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON.TrimEnd('\0'))) { DateParseHandling = DateParseHandling.None })
				return new JSONNode(JToken.Load(reader));
		}
	}
}
