/*
 * Holds the settings for a timed unit-creation boost and the handler that runs it. Initialize must
 * be called first: it stores the settings and loads the saved boost timer. ActivateBoost shows a
 * confirmation message and then an ad. Only when the ad callback runs does ExecuteBoost start and
 * save the timer and raise _OnBoostActivated. When the timer reaches zero, it is stopped and
 * saved, and _OnBoostDeactivated is raised.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Our.UI;

namespace Our
{
    [Serializable]
    public class UnitCreationBoostData
    {
        private const string TAG = "UnitCreationBoostData: ";

        [SerializeField]
        [Range(0, 1)]
        [Tooltip("Multiplier to be applied on remaining healing time when user watch ad.")]
        [UnityEngine.Serialization.FormerlySerializedAs("_HealingTimeMultiplier")]
        [JsonProperty]
        public float _CreationTimeMultiplier = 0.7f;

        [SerializeField]
        [Time(TimeAttribute.ValueType.Seconds)]
        [UnityEngine.Serialization.FormerlySerializedAs("_DurationSecs")]
        [JsonProperty]
        public int _DurationSecs = 1800;
    }
    
    [Serializable]
    public class UnitCreationBoostDataHandler
    {
        private const string TAG = "UnitCreationBoostDataHandler: ";

        public Action _OnBoostActivated = null;
        public Action _OnBoostDeactivated = null;

        public IRemainingTime BoostTimer
        {
            get
            {
                return _BoostTimer;
            }
        }

        public void Initialize(UnitCreationBoostData unitCreationBoostData, string saveKey)
        {
            _UnitCreationBoostData = unitCreationBoostData;
            _SaveKeyBase = saveKey;
            // Restores the timer stored under the save key. Every later Save uses the same key,
            // through GetBoostTimerSaveKey.
            _BoostTimer.Load(GameSaveController.Get(), GetBoostTimerSaveKey());

            _BoostTimer._OnReachZero += OnBoostTimerFinished;
        }

        public bool IsBoostActive()
        {
            // Active means time remains. This can differ from CanActivateBoost, which checks
            // whether the timer is running.
            return _BoostTimer.GetRemainingTimeSecons() > 0f;
        }

        public bool CanActivateBoost()
        {
            return !_BoostTimer.IsRunning;
        }

        public void ActivateBoost()
        {
            // If no ad is available, only a warning is shown and the boost state does not change.
            if (CanActivateBoost())
            {
                if (AdsPlayer.Get().IsAdAvailable())
                {
                    UpdateBoostConfirmButton();
                    GamePurchaseManager.Get().ShowGeneralMessage(_BoostConfirmConfig, OpenAdsForBoost);
                }
                else
                {
                    AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_BoostConfirmConfig._Icon);
                }
            }
        }
        
        public int GetBoostTotalDurationSecs()
        {
            // Requires Initialize to have run, because the settings object is null until then.
            return _UnitCreationBoostData._DurationSecs;
        }

        public float GetBoostTimeMultiplier()
        {
            return _UnitCreationBoostData._CreationTimeMultiplier;
        }

        public float CalcBoostPercentageBonus()
        {
            // For example, a multiplier of 0.7 gives (1 - 0.7) * 100 = 30.
            return (1f - GetBoostTimeMultiplier()) * 100f;
        }

        #region Private methods

        private void OpenAdsForBoost()
        {
            AdsPlayer.Get().OpenAd(ExecuteBoost, _BoostConfirmConfig._Icon);
        }

        private void ExecuteBoost()
        {
            // Checked again because the timer may have started between the confirmation and the
            // end of the ad.
            if (CanActivateBoost())
            {
                _BoostTimer.StartTimer(GetBoostTotalDurationSecs());
                _BoostTimer.Save(GameSaveController.Get(), GetBoostTimerSaveKey());

                if (_OnBoostActivated != null)
                {
                    _OnBoostActivated();
                }
            }
        }

        private void OnBoostTimerFinished(GameDataTimer timer)
        {
            // The timer is stopped and saved only when CanFinishTimedOperation allows it;
            // otherwise no deactivation event fires.
            if (_BoostTimer.CanFinishTimedOperation)
            {
                _BoostTimer.StopTimer();
                _BoostTimer.Save(GameSaveController.Get(), GetBoostTimerSaveKey());

                if (_OnBoostDeactivated != null)
                {
                    _OnBoostDeactivated();
                }
            }
        }

        private void UpdateBoostConfirmButton()
        {
            string buttonLabelString = TimeFormatter.FormatFromLocString(_BoostConfirmConfig.ButtonLabelLocKey, GetBoostTotalDurationSecs());
            // The localized template is first formatted with the total duration, and the result is
            // then formatted with the percentage bonus.
            _BoostConfirmConfig.ButtonLabelText = buttonLabelString.Format_(CalcBoostPercentageBonus());
        }

        private string GetBoostTimerSaveKey()
        {
            return _SaveKeyBase;
        }
        #endregion

        #region Data
        [UnityEngine.Serialization.FormerlySerializedAs("_HealingBoostConfirmConfig")]
        [SerializeField]
        private GamePurchaseManager.GeneralMessageConfiguration _BoostConfirmConfig = new GamePurchaseManager.GeneralMessageConfiguration();

        private UnitCreationBoostData _UnitCreationBoostData = null;
        private string _SaveKeyBase = string.Empty;
        private GameDataTimer _BoostTimer = new GameDataTimer();
        #endregion
    }
}
