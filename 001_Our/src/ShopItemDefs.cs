/*
 * Defines the army surplus shop item: a real-money purchase that then grants a fixed hard-currency
 * reward once per day for a set number of days. ArmySurplusShopItemData holds the tunable values
 * and is serialized with its owner. ArmySurplusShopItemDataHandler implements IShopItem on top of
 * that data and tracks the running effect as a start timestamp and a last collected day, both
 * stored through GameSaveController. Initialize must run before any member that reads the item
 * data, and days are counted from server time.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System;
using Our.TableEditor;
using Our.UI;
using Newtonsoft.Json;

namespace Our
{
    [System.Serializable]
    [JsonObject( MemberSerialization.OptIn )]
    public class ArmySurplusShopItemData
    {
        /// <summary>
        /// Seconds after UTC midnight at which a new reward day begins; ExecuteEffect adds it to
        /// the midnight timestamp.
        /// </summary>
        [SerializeField, JsonProperty, TimeAttribute( TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Hours )]
        public int _TimeForNewReward;

        [SerializeField, JsonProperty]
        public string _SkuGameCode = "daily_rations_for_30_days";

        [SerializeField, JsonProperty]
        [FormerlySerializedAs("_HCGainPerDay")]
        public int _HCRewardPerDay = 135;

        [SerializeField, JsonProperty]
        public int _DaysToCollect = 30;
    }

    [System.Serializable]
    public class ArmySurplusShopItemDataHandler : IShopItem
    {
        private const string _EffectStartTimeSaveKey = "ArmySurplusEffect/StartTime";
        private const string _EffectLastCollectedDaySaveKey = "ArmySurplusEffect/LastCollectedDay";
        private const long _SecondsPerDay = 86400;

        [SerializeField]
        private LocalisedString _ItemName = new LocalisedString( "ARMY_SURPLUS_SHOP_ITEM_NAME" );

        [SerializeField]
        public ShopItemCategory _ItemCategory;

        [SerializeField]
        private int _SortPriority;

        [SerializeField]
        private float _RealMoneyCost = 20;

        [SerializeField]
        private LocalisedString _PurchaseQuestion = new LocalisedString();

        private ArmySurplusShopItemData _ItemData;
        /// <summary>
        /// Server timestamp at which day one began; zero means no effect is running.
        /// </summary>
        private long _CurrentStartTime;
        /// <summary>
        /// Highest day already collected; zero before the first collection.
        /// </summary>
        private int _LastCollectedDay;

        public string SkuGameCode
        {
            get { return _ItemData._SkuGameCode; }
        }

        public string ItemName
        {
            get { return _ItemName.Format( DaysToCollect ); }
        }

        public ShopItemCategory ItemCategory
        {
            get { return _ItemCategory; }
        }

        public bool IsItemNew
        {
            get { return false; }
        }

        public float ItemCost
        {
            get { return _RealMoneyCost; }
        }

        public ShopItemCostType ItemCostType
        {
            get { return ShopItemCostType.RealMoney; }
        }

        public int HCRewardPerDay
        {
            get { return _ItemData._HCRewardPerDay; }
        }

        public int DaysToCollect
        {
            get { return _ItemData._DaysToCollect; }
        }

        public string OverridePurchaseQuestion
        {
            get { return _PurchaseQuestion; }
        }

        public int SortPriority
        {
            get { return _SortPriority; }
        }

        public void Initialize( ArmySurplusShopItemData itemData )
        {
            _ItemData = itemData;
            // Saved state is loaded only in play mode; otherwise the effect fields keep their
            // defaults.
            if ( Application.isPlaying )
            {
                Initialize_Effect();
            }
        }

        public bool ShouldHide()
        {
            return false;
        }

        public bool ExecutePurchase()
        {
            // A purchase is refused while an effect is running, so buying again cannot restart or
            // stack it.
            bool result = !IsRunning();
            if ( result )
            {
                result = ExecuteEffect();
            }
            return result;
        }

        private void Initialize_Effect()
        {
            _CurrentStartTime = ( long ) GameSaveController.Get().GetDouble( _EffectStartTimeSaveKey, 0 );
            _LastCollectedDay = GameSaveController.Get().GetInt( _EffectLastCollectedDaySaveKey );
            UpdateEffect();
        }

        public bool IsRunning()
        {
            return _CurrentStartTime > 0;
        }

        public int CalculateCurrentDay()
        {
            int result = 0;
            if ( IsRunning() )
            {
                long currentServerTime = ( long ) GameDataTimer.GetServerTimestamp();
                // Days count from one. With the start 2 days and 5 seconds in the past, 172805 /
                // 86400 + 1 gives day 3.
                result = ( int ) ( ( currentServerTime - _CurrentStartTime ) / _SecondsPerDay + 1 );
                if ( result > DaysToCollect )
                {
                    // Past the last day the effect is cleared, so the repeat call sees no running
                    // effect and returns 0.
                    ClearEffect();
                    result = CalculateCurrentDay();
                }
            }
            return result;
        }

        public bool CanCollectReward()
        {
            int currentDay = CalculateCurrentDay();
            // True only for a day after the last collected one and within the period; with day 3
            // reached and day 2 collected, it is true.
            return IsRunning() && ( currentDay > _LastCollectedDay && currentDay <= DaysToCollect );
        }

        public int TimeToNextCollect()
        {
            int result = 0;
            if ( IsRunning() && !CanCollectReward() )
            {
                // Day N begins at start plus N - 1 days, so after collecting day L the next day
                // begins at start plus L days. The wait is clamped at zero.
                long nextDaySwitch = _CurrentStartTime + _LastCollectedDay * _SecondsPerDay;
                result = Mathf.Max( 0, ( int ) ( nextDaySwitch - ( long ) GameDataTimer.GetServerTimestamp() ) );
            }
            return result;
        }

        public int CollectReward( Transform indicator )
        {
            int result = 0;
            if ( CanCollectReward() )
            {
                result = HCRewardPerDay;
                GameData.Get().PlayerDataHandler.AddHardCurrency( result );
                // Marks the current day as collected, so any days skipped before it can no longer
                // be paid out.
                _LastCollectedDay = CalculateCurrentDay();
                GameSaveController.Get().SetDouble( _EffectLastCollectedDaySaveKey, _LastCollectedDay );
                // Clears the effect if this was the final day.
                UpdateEffect();

                GainedCurrencyAnimScreen.Get().AnimateHardCurrency( result, indicator );
            }
            return result;
        }

        private void UpdateEffect()
        {
            if ( IsRunning() )
            {
                int currentDay = CalculateCurrentDay();
                // The effect ends once the period is over, or once its final day has been
                // collected.
                if ( ( currentDay > DaysToCollect ) || ( currentDay == DaysToCollect && _LastCollectedDay >= currentDay ) )
                {
                    ClearEffect();
                }
            }
        }

        private void ClearEffect()
        {
            _CurrentStartTime = 0;
            _LastCollectedDay = 0;
            GameSaveController.Get().SetDouble( _EffectStartTimeSaveKey, 0 );
            GameSaveController.Get().SetDouble( _EffectLastCollectedDaySaveKey, 0 );
        }

        private bool ExecuteEffect()
        {
            bool result = !IsRunning();
            if ( result )
            {
                long currentServerTime = ( long ) GameDataTimer.GetServerTimestamp();
                long startTime = TimeUtils.CalcUTCMiddnight( currentServerTime ) + _ItemData._TimeForNewReward;
                // Day one starts at the latest reward time not after now. With the offset at 01:00
                // and a purchase at 00:30 UTC, today's 01:00 is still ahead, so the start moves
                // back to yesterday's 01:00 and the current day is 1.
                if ( startTime >= currentServerTime )
                {
                    startTime -= _SecondsPerDay;
                }
                _CurrentStartTime = startTime;
                _LastCollectedDay = 0;
                GameSaveController.Get().SetDouble( _EffectStartTimeSaveKey, startTime );
                GameSaveController.Get().SetDouble( _EffectLastCollectedDaySaveKey, 0 );
            }

            return result;
        }
    }
}
