// Stand-in for the DeltaDNA SDK's EventBuilder: the parameters of one event, by name (a later value replaces an
// earlier one), read by the DDNA stand-in when the event is recorded.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class EventBuilder
	{
		internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value)
		{
			Parameters[key] = value;
			return this;
		}
	}
}
