/*
 * Models a player's daily quest save: an expiry time, a final reward with a two-bit claimed mask,
 * a double-reward switch and an array of quests. It round-trips through Newtonsoft JSON, writing
 * only JsonProperty members, and Clone is built on that round trip. Quest progress is judged
 * against descriptions from GameData's quest pool. Both the per-quest helpers and the overall
 * checks such as FinishedAllQuests and CanReachAndClaimFinalReward depend on those descriptions.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    // Data wrapper class for dailyquests save
    [JsonObject(MemberSerialization.OptIn)]
    [Serializable]
    public class UserDailyQuestsData
    {
        private const string TAG = "DailyQuestsData: ";
        /// <summary>
        /// Saved state of one quest. The target action count is not stored here; it comes from the
        /// shared description chosen by _QuestDescriptionIndex.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        [Serializable]
        public struct QuestData
        {
            // ID of the daily quest to be used in JSON data
            [SerializeField, JsonProperty("id")]
            public int _ID;

            [SerializeField, JsonProperty("questDescriptionIndex")]
            public int _QuestDescriptionIndex;

            // Whether or not quest's reward is claimed
            [SerializeField, JsonProperty("claimedReward")]
            public bool _ClaimedReward;

            [SerializeField, JsonProperty("lastUpdateTime")]
            public double _LastUpdateTimestamp;

            [SerializeField, JsonProperty("completedCount")]
            public int _ActionCount;

            /// <summary>
            /// Cache of the last looked-up description, not serialized. The number holds index + 1,
            /// so its default 0 never matches a real index.
            /// </summary>
            private int _CachedQuestDescriptionNumber;
            private DailyQuestDescription _CachedQuestDescription;

            [SerializeField, JsonProperty("rewardType")]
            public SoftCurrencyType _RewardType;

            [SerializeField, JsonProperty("rewardValue")]
            public int _RewardValue;

            public SoftCurrency GetReward()
            {
                return new SoftCurrency() { [_RewardType] = _RewardValue };
            }

            /// <summary>
            /// A quest counts as finished once _ActionCount reaches the description's
            /// _ActionCountTotal; a count past it also counts as finished.
            /// </summary>
            public bool IsInProgress()
            {
                return _ActionCount < GetQuestDescription()._ActionCountTotal;
            }

            public bool IsFinishedUnclaimedReward()
            {
                return !IsInProgress() && !_ClaimedReward;
            }

            public bool ClaimedReward()
            {
                return _ClaimedReward;
            }

            public DailyQuestDescription GetQuestDescription()
            {
                // Looks the description up again when the index changed or nothing is cached.
                // QuestData is a struct, so the cache is written into whichever copy the method
                // runs on; a call on a local copy leaves the array element's cache untouched.
                if (_CachedQuestDescriptionNumber != (_QuestDescriptionIndex + 1) || _CachedQuestDescription == null)
                {
                    _CachedQuestDescription = GameData.Get().CloudDailyQuestsData.QuestPool[_QuestDescriptionIndex];
                    _CachedQuestDescriptionNumber = _QuestDescriptionIndex + 1;
                }

                return _CachedQuestDescription;
            }

            /// <summary>
            /// Compares ID, claim flag, timestamp and action count only; description index and
            /// reward fields do not affect equality. GetHashCode uses _ID alone, which stays
            /// consistent because equal values share an ID.
            /// </summary>
            public bool Equals(QuestData other)
            {
                return _ID == other._ID
                       && _ClaimedReward == other._ClaimedReward
                       && _LastUpdateTimestamp == other._LastUpdateTimestamp
                       && _ActionCount == other._ActionCount
                       ;
            }

            public override bool Equals(object obj)
            {
                return obj is QuestData && Equals((QuestData)obj);
            }

            public override int GetHashCode()
            {
                return _ID.GetHashCode();
            }

            public static bool operator ==(QuestData lhs, QuestData rhs)
            {
                return lhs.Equals(rhs);
            }

            public static bool operator !=(QuestData lhs, QuestData rhs)
            {
                return !lhs.Equals(rhs);
            }
        }

        public enum FinalRewardIndex
        {
            First,
            Second
        }

        /// <summary>
        /// Bit 0 marks First and bit 1 marks Second, so 3 means both final rewards are claimed.
        /// </summary>
        public const short _AllFinalRewardsMask = 3;

        [JsonProperty("expireTime")]
        [SerializeField]
        public double _ExpireTimestamp;

        [SerializeField, JsonProperty("finalRewardHC")]
        public int _FinalRewardHC;

        /// <summary>
        /// A new instance starts with both final rewards marked claimed and keeps that until JSON
        /// supplies another mask.
        /// </summary>
        [JsonProperty("claimedFinalRewardsMask")]
        [SerializeField]
        [EnumMask(typeof(FinalRewardIndex))]
        public short _ClaimedFinalRewardsMask = _AllFinalRewardsMask;

        [JsonProperty("enabledDoubleFinalReward")]
        [SerializeField]
        public bool _IsDoubleFinalRewardEnabled;

        [JsonProperty("quests")]
        [SerializeField]
        public QuestData[] _Quests = new QuestData[0];

        public string ToJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this, Formatting.Indented);
            }
            catch (Exception e)
            {
                Debug.LogError(TAG + "Failed to serialize Daily Quests Data;\n {0}".Format_(e));

                return null;
            }
        }

        /// <summary>
        /// PopulateObject writes only members present in the JSON, so absent ones keep their
        /// current values. An exception is logged and returned as false, possibly after some
        /// members were already written.
        /// </summary>
        public bool FromJson(string jsonData)
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    // Override existing data that are in lists.
                    ObjectCreationHandling = ObjectCreationHandling.Replace
                };

                JsonConvert.PopulateObject(jsonData, this, settings);

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(TAG + "Failed to deserialize Daily Quests Data;\n {0}".Format_(e));

                return false;
            }
        }

        public static UserDailyQuestsData CreateFromJson(string jsonData)
        {
            UserDailyQuestsData result = new UserDailyQuestsData();
            if (!result.FromJson(jsonData))
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Copies only JSON-serialized members, so cached quest descriptions are not carried over.
        /// If serialization fails, the null string makes parsing fail too, and null is returned.
        /// </summary>
        public UserDailyQuestsData Clone()
        {
            return CreateFromJson(ToJson());
        }

        /// <summary>
        /// Stops at the first quest still in progress; an empty array counts as all finished.
        /// </summary>
        public bool FinishedAllQuests()
        {
            bool result = true;
            for (int i = 0; result && i < _Quests.Length; i++)
            {
                if (_Quests[i].IsInProgress())
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// An empty quest array counts as all rewards claimed.
        /// </summary>
        public bool ClaimedAllQuestRewards()
        {
            bool result = true;
            for (int i = 0; result && i < _Quests.Length; i++)
            {
                if (!_Quests[i]._ClaimedReward)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Shifts the mask by the enum value. With mask 2 (binary 10), First reads bit 0, which is
        /// 0, so it is unclaimed; Second reads bit 1, which is 1, so it is claimed.
        /// </summary>
        public bool ClaimedFinalReward(FinalRewardIndex finalRewardIndex)
        {
            return ((_ClaimedFinalRewardsMask >> (int)finalRewardIndex) & 1) != 0;
        }

        /// <summary>
        /// Needs every quest finished and the first final reward unclaimed. When the double reward
        /// is enabled, the second must be unclaimed as well.
        /// </summary>
        public bool CanReachAndClaimFinalReward()
        {
            return FinishedAllQuests()
                   && CanClaimFinalReward(FinalRewardIndex.First)
                   && (!_IsDoubleFinalRewardEnabled || CanClaimFinalReward(FinalRewardIndex.Second))
                ;
        }

        public bool CanClaimFinalReward(FinalRewardIndex finalRewardIndex)
        {
            switch (finalRewardIndex)
            {
                case FinalRewardIndex.First:
                    return !ClaimedFinalReward(finalRewardIndex);
                case FinalRewardIndex.Second:
                    // The second reward can be claimed only while the double reward is enabled.
                    return !ClaimedFinalReward(finalRewardIndex) && _IsDoubleFinalRewardEnabled;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Counts quests that are finished but unclaimed; a null array gives 0.
        /// </summary>
        public int CalculateAvialableQuestRewards()
        {
            int count = 0;
            if (_Quests != null)
            {
                for (int i = 0; i < _Quests.Length; ++i)
                {
                    if (!_Quests[i].IsInProgress() && !_Quests[i]._ClaimedReward)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the time left in the timestamps' units as a float, clamped to 0 once the expiry
        /// has passed.
        /// </summary>
        public float CalculateRemainingTime()
        {
            double currentTime = GameDataTimer.GetServerTimestamp();
            return Mathf.Max(0.0f, (float)(_ExpireTimestamp - currentTime));
        }
    }
}
