/*
 * JSON-serialized template for one daily quest: its type, condition text, localised description
 * key, required action count, base reward and level range.
 */
using System;
using UnityEngine.Serialization;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	[RowData(" ", "Count")]
	public class DailyQuestDescription
	{
		private const string TAG = "DailyQuestDescription: ";


		[JsonProperty]
		public DailyQuestType _Type;

		[JsonProperty]
		public string _Condition;

		[LocalisedString]
		[JsonProperty]
		public string _DescriptionLocKey;

		[JsonProperty]
		public int _ActionCountTotal;

		/// <summary>
		/// FormerlySerializedAs lets Unity data saved under _RewardValue still load into this
		/// field.
		/// </summary>
		[FormerlySerializedAs("_RewardValue")]
		[JsonProperty]
		public int _BaseRewardValue;

		[JsonProperty]
		public IntRange _LevelLimit;
	}
}
