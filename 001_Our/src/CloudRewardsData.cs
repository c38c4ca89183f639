/*
 * Cloud data stored under the key RewardsData: a list of reward definitions, each with an enable
 * flag, a type plus free-form type data, a description and a currency payout. Opt-in serialization
 * means only JsonProperty members are read or written.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CloudRewardsData : CloudDataBase
	{
		public enum Type
		{
			Other = 1,
			DeviceModel = 2,
		}

		[Serializable]
		[JsonObject(MemberSerialization.OptIn)]
		public class RewardDefinition
		{
			[JsonProperty]
			public bool _IsEnabled = false;

			[JsonProperty]
			public string _UniqueId = string.Empty;

			[JsonProperty]
			public Type _Type = Type.Other;

			[JsonProperty]
			public string _TypeData = string.Empty;

			[JsonProperty]
			public string _Description = string.Empty;

			[JsonProperty]
			public CurrencyValues _CurrencyReward = new CurrencyValues();
		}

		public const string CloudRewardsDataKey = "RewardsData";

		[JsonProperty]
		public List<RewardDefinition> _Rewards = new List<RewardDefinition>();

		public override string CloudDataKey { get { return CloudRewardsDataKey; } }
	}
}
