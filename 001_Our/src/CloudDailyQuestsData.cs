/*
 * Holds the daily quest settings as a Unity asset that Json.NET can also serialize: a quest pool,
 * a reset time, a debug reset interval and how many quests a player gets. Only members marked
 * JsonProperty are written, because the class and its nested structs use opt-in serialization, and
 * all of these values sit in one private Data struct. A static constructor builds a built-in pool
 * of 31 quest descriptions. Each new instance starts with that pool, and an editor context-menu
 * command can put it back later. QuestPool exposes the current pool to readers, and CloudDataKey
 * supplies the constant key the abstract base class asks for.
 */
namespace Our
{
    using Newtonsoft.Json;
    using UnityEngine;


    //-----------------------------------------------------------------------------
    [JsonObject( MemberSerialization.OptIn )]
    public class CloudDailyQuestsData : CloudDataBase
    {
        //-----------------------------------------------------------------------------	
        [System.Serializable]
        [JsonObject( MemberSerialization.OptIn )]
        private struct Data
        {
            /// <summary>
            /// This is the quest pool the asset works from, and QuestPool returns this array itself
            /// rather than a copy. It carries both SerializeField and JsonProperty, so Unity's
            /// inspector serialization and Json.NET's opt-in mode each include it. The default
            /// initializer points it at the shared static default array.
            /// </summary>
            [UnityEngine.SerializeField]
            [JsonProperty]
            public DailyQuestDescription[]              _QuestPool;

            /// <summary>
            /// Stored as a plain int, with the unit handling left to the Time attribute's
            /// arguments. The default initializer sets it to 0.
            /// </summary>
            [JsonProperty]
            [UnityEngine.Tooltip( "Time (on server) when daily quests reset." )]
            [Time( TimeAttribute.ValueType.Seconds,
                   TimeAttribute.ValueType.Seconds,
                   TimeAttribute.ValueType.Hours )]
            [SerializeField]
            public int                                  _QuestsResetTime;

            /// <summary>
            /// The default initializer leaves this at 0. Going by its tooltip, that value means the
            /// normal reset time stays in use.
            /// </summary>
            [UnityEngine.Tooltip( "For debugging purposes only! Time interval for resetting daily quests instead of using standard Quests Reset Time. Disable by setting value of zero." )]
            [SerializeField]
            [JsonProperty]
            [Time( TimeAttribute.ValueType.Seconds,
                   TimeAttribute.ValueType.Seconds,
                   TimeAttribute.ValueType.Hours )]
            public int                                  _DebugQuestsResetInterval;

            /// <summary>
            /// Defaults to 10, while the built-in pool has 31 entries. Nothing in this class checks
            /// this count against the pool's length.
            /// </summary>
            [UnityEngine.Tooltip( "How many quests should be assigned to a player." )]
            [JsonProperty]
            [SerializeField]
            public int                                  _PlayerQuestCount         ;
        }

        //-----------------------------------------------------------------------------	
        [System.Serializable]
        [JsonObject( MemberSerialization.OptIn )]
        public struct UserLevelData
        {
            /// <summary>
            /// Like every field in these structs, it is only serialized by Json.NET because it
            /// carries JsonProperty under the opt-in rule. SerializeField makes it visible to Unity
            /// as well.
            /// </summary>
            [Our.TableEditor.IncrementedNumberColumn]
            [UnityEngine.SerializeField]
            [JsonProperty]
            public int                                  _SCRewardMultiplier;

            /// <summary>
            /// An IntRange value with the same dual Json.NET and Unity serialization as the
            /// multiplier above.
            /// </summary>
            [JsonProperty]
            [UnityEngine.SerializeField]
            public IntRange                             _HCReward;
        }

        //-----------------------------------------------------------------------------	
        [SerializeField]
        [JsonProperty]
        [Our.TableEditor.RowDataContainer]
        private Data                                    _Data = new Data()
            {
                _QuestPool                  = _DefaultQuestPool,
                _QuestsResetTime            = 0,
                _DebugQuestsResetInterval   = 0,
                _PlayerQuestCount           = 10
            };


        //-----------------------------------------------------------------------------
        private const string                            TAG                                 = "CloudDailyQuestsData: ";
        /// <summary>
        /// This is the second IntRange argument for 28 of the 31 built-in quests. The three Upgrade
        /// entries use 27 in that position instead.
        /// </summary>
        private const int                               _MaxLevelLimitValue                 = 99;
        /// <summary>
        /// Assigned once in the static constructor, which runs before any instance field
        /// initializer. Because of that, the _Data initializer never sees this field as null.
        /// </summary>
        private static readonly DailyQuestDescription[] _DefaultQuestPool;


        //-----------------------------------------------------------------------------
        public override string CloudDataKey
        {
            // Overrides the abstract key from CloudDataBase. It returns the same constant for
            // every instance, whatever that instance's data holds.
            get
            {
                // No per-instance part goes into the key, so all CloudDailyQuestsData assets
                // report the same value.
                return "DailyQuests";
            }
        }

        //-----------------------------------------------------------------------------
        public DailyQuestDescription[] QuestPool
        {
            // Returns the live array reference held in _Data. Writing to its elements changes the
            // asset's pool directly, and while the pool is still the default array it changes the
            // shared default too.
            get
            {
                // If deserialization or the inspector has replaced _QuestPool, this returns that
                // array, which can differ from the defaults in length and content.
                return _Data._QuestPool;
            }
        }


        //-----------------------------------------------------------------------------
        static CloudDailyQuestsData()
        {
            // Every entry sets _BaseRewardValue to 0. Entries are grouped by DailyQuestType, and
            // the same type can appear in more than one group, as Upgrade does twice. The first
            // IntRange argument runs from 1 to 25, and most entries use _MaxLevelLimitValue as the
            // second. Example: DQ_TITLE_07 is DestroyEmplacement with 3 actions and IntRange(17,
            // 99).
            _DefaultQuestPool = new DailyQuestDescription[]
                                {
                                    // quest destroy emplacements
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_02", _ActionCountTotal = 10, _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  _MaxLevelLimitValue ) },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_03", _ActionCountTotal = 10, _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_04", _ActionCountTotal = 5 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 5,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_05", _ActionCountTotal = 5 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 11, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_06", _ActionCountTotal = 5 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 12, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_07", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 17, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.DestroyEmplacement, _DescriptionLocKey = "DQ_TITLE_08", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 22, _MaxLevelLimitValue )  },
                                    // quest soldier healing
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_09", _ActionCountTotal = 6 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_10", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 5,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_11", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 10, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_12", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 13, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_13", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 18, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.HealSoldier        , _DescriptionLocKey = "DQ_TITLE_14", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 25, _MaxLevelLimitValue )  },
                                    // cover constructing
                                    new DailyQuestDescription() { _Type = DailyQuestType.ConstructCover     , _DescriptionLocKey = "DQ_TITLE_15", _ActionCountTotal = 10, _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.ConstructCover     , _DescriptionLocKey = "DQ_TITLE_16", _ActionCountTotal = 7 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 6, _MaxLevelLimitValue )   },
                                    new DailyQuestDescription() { _Type = DailyQuestType.ConstructCover     , _DescriptionLocKey = "DQ_TITLE_17", _ActionCountTotal = 5 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 12, _MaxLevelLimitValue )  },
                                    // upgrades
                                    new DailyQuestDescription() { _Type = DailyQuestType.Upgrade            , _DescriptionLocKey = "DQ_TITLE_18", _ActionCountTotal = 1 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  27 )                 },
                                    // test defence missions
                                    new DailyQuestDescription() { _Type = DailyQuestType.TestDefenceMission , _DescriptionLocKey = "DQ_TITLE_19", _ActionCountTotal = 1 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 6, _MaxLevelLimitValue )   },
                                    // multyplayer missions
                                    new DailyQuestDescription() { _Type = DailyQuestType.FinishMultiplayerMission    , _DescriptionLocKey = "DQ_TITLE_20", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 6, _MaxLevelLimitValue )   },
                                    // campaign missions
                                    new DailyQuestDescription() { _Type = DailyQuestType.FinishCampaignMission     , _DescriptionLocKey = "DQ_TITLE_21", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 1,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.FinishCampaignMission     , _DescriptionLocKey = "DQ_TITLE_22", _ActionCountTotal = 5 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 2,  _MaxLevelLimitValue )  },
                                    // retraining
                                    new DailyQuestDescription() { _Type = DailyQuestType.RetrainSkill       , _DescriptionLocKey = "DQ_TITLE_23", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 10, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.RetrainSkill       , _DescriptionLocKey = "DQ_TITLE_24", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 11, _MaxLevelLimitValue )  },
                                    // skill boosts
                                    new DailyQuestDescription() { _Type = DailyQuestType.Boost              , _DescriptionLocKey = "DQ_TITLE_25", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 3,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.Boost              , _DescriptionLocKey = "DQ_TITLE_26", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 3,  _MaxLevelLimitValue )  },
                                    // special abilities
                                    new DailyQuestDescription() { _Type = DailyQuestType.UseSpecialAbility  , _DescriptionLocKey = "DQ_TITLE_27", _ActionCountTotal = 3 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 8,  _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.UseSpecialAbility  , _DescriptionLocKey = "DQ_TITLE_28", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 12, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.UseSpecialAbility  , _DescriptionLocKey = "DQ_TITLE_29", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 16, _MaxLevelLimitValue )  },
                                    new DailyQuestDescription() { _Type = DailyQuestType.UseSpecialAbility  , _DescriptionLocKey = "DQ_TITLE_30", _ActionCountTotal = 2 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 23, _MaxLevelLimitValue )  },
                                    // upgrades
                                    new DailyQuestDescription() { _Type = DailyQuestType.Upgrade            , _DescriptionLocKey = "DQ_TITLE_31", _ActionCountTotal = 1 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 7, 27 )                 },
                                    new DailyQuestDescription() { _Type = DailyQuestType.Upgrade            , _DescriptionLocKey = "DQ_TITLE_32", _ActionCountTotal = 1 , _BaseRewardValue = 0, _LevelLimit = new IntRange( 9, 27 )                 },
                                };
        }


        //-----------------------------------------------------------------------------
        [UnityEngine.ContextMenu( "Reset Quest Pool To Default" )]
        private void ResetQuestPoolToDefault()
        {
            // Assigns the shared static array itself, not a copy. After this, element edits made
            // through this asset's QuestPool also show up in _DefaultQuestPool and in any other
            // instance that still references it.
            _Data._QuestPool = _DefaultQuestPool;
            // Called with this asset after the pool swap. The method itself is private and, in
            // this code, is reached only through the inspector's ContextMenu entry.
            UnityUtils.SetDirty( this );
        }
    }
}
