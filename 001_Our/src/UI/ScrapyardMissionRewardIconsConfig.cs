using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The icons of the scout missions' reward types, set on the scrapyard screen; the reward
	/// indicators below it look them up.
	/// </summary>
	public class ScrapyardMissionRewardIconsConfig : MonoBehaviour
	{
		#region Types

		[Serializable]
		public class RewardIcon
		{
			public ScrapyardBuildingDataHandler.ScoutMissionRewardType _RewardType;
			public Sprite _Icon;
		}

		#endregion // Types

		#region Constants -> Private

		private const string TAG = "ScrapyardMissionRewardIconsConfig: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private List<RewardIcon> _RewardIcons = new List<RewardIcon>();

		#endregion // Fields -> Serialized

		#region Methods -> Public

		/// <summary>
		/// The icon of the reward type, or null for a type with no icon (no indicator is shown then).
		/// </summary>
		public Sprite GetIcon(ScrapyardBuildingDataHandler.ScoutMissionRewardType rewardType)
		{
			RewardIcon rewardIcon = _RewardIcons.Find(i => i._RewardType == rewardType);
			return rewardIcon != null ? rewardIcon._Icon : null;
		}

		#endregion // Methods -> Public
	}
}
