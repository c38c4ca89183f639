/*
 * Cloud data under the key ShieldData holding a private, initially empty table that pairs a
 * maximum level with a shield duration. With opt-in serialization only the JsonProperty fields go
 * through JSON, and SerializeField also lets Unity store the table.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CloudShieldData : CloudDataBase
	{
		private const string TAG = "CloudShieldData: ";

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		private struct ShieldDuration
		{
			[JsonProperty]
			public int _MaxLevel;
			[JsonProperty]
			[TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes, TimeAttribute.ValueType.Hours)]
			public int _Duration;
		}

		[JsonProperty]
		[SerializeField]
		private ShieldDuration[] _DurationConfig = new ShieldDuration[] { };

		public override string CloudDataKey { get { return "ShieldData"; } }
	}
}
