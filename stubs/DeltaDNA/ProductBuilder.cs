// Stand-in for the DeltaDNA SDK's ProductBuilder: the items and currencies of a transaction or reward, kept as
// lists of short texts for an event parameter.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class ProductBuilder
	{
		readonly List<string> m_Entries = new List<string>();

		public ProductBuilder AddItem(string name, string type, int amount)
		{
			m_Entries.Add("item " + name + " (" + type + ") x" + amount);
			return this;
		}

		public ProductBuilder AddRealCurrency(string type, int amount)
		{
			m_Entries.Add("real " + amount + " " + type);
			return this;
		}

		public ProductBuilder AddVirtualCurrency(string name, string type, int amount)
		{
			m_Entries.Add("virtual " + name + " (" + type + ") x" + amount);
			return this;
		}

		public override string ToString()
		{
			return "[" + string.Join(", ", m_Entries) + "]";
		}
	}
}
