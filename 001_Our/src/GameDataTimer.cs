/*
 * Counts down to a finish time stored as a server Unix timestamp and turns it into a local finish
 * time on Time.unscaledTime, so remaining-time reads need no server call. A timestamp of zero
 * means stopped. Running timers are kept in a static list that StartTimer, StopTimer and Load
 * update. UpdateAllTimers walks that list, drops stopped timers and fires the reach-zero callbacks
 * of the ones whose time has run out. Save and Load persist only the server timestamp, so after a
 * restart the remaining time is measured against the server clock again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class GameDataTimer : IRemainingTime
    {
        //--------------------------------------------------------------------------------
        // PUBLIC MEMBERS
        //--------------------------------------------------------------------------------
        public delegate void OnReachZeroDelegate(GameDataTimer timer);
        /// <summary>
        /// _OnReachZero fires on every UpdateTimer call while the timer is running and past its
        /// finish. _OnReachZeroOnce fires only once, until an update finds the timer stopped or not
        /// yet due.
        /// </summary>
        public OnReachZeroDelegate _OnReachZero = null;
        public OnReachZeroDelegate _OnReachZeroOnce = null;

        public bool IsRunning 
        {
            get 
            {
                return this._FinishServerTimestamp > ZERO_TIMESTAMP;
            }
        }
        /// <summary>
        /// True only after an update confirms, against a freshly recomputed local finish time, that
        /// the finish time has passed. Each UpdateTimer call resets it to false first.
        /// </summary>
        public bool CanFinishTimedOperation { get; private set; }
        
        //--------------------------------------------------------------------------------
        // PRIVATE MEMBERS
        //--------------------------------------------------------------------------------
        private const string TAG = "GameDataTimer: ";
        private const double ZERO_TIMESTAMP = 0;
        private const float SAVE_DELAY = 0.5f;

        private bool   _CalledReachZeroOnce = false;

        private double _FinishServerTimestamp;
        private double _FinishLocalTime;

        private static List<GameDataTimer> _AllTimers = new List<GameDataTimer>();


        //--------------------------------------------------------------------------------
        // METHODS
        //--------------------------------------------------------------------------------
        public static double GetServerTimestamp()
        {
            // Once the cloud service is initialised this uses its approximate server time; before
            // that it uses the device's current Unix time.
            if(Cloud.Get().IsInitalised())
            {
                return TimeUtils.CalcUnixTimestamp(Cloud.Get().ApproximateServerTime);
            }
            return TimeUtils.CalcCurrentUnixTimestamp();
        }
        
        private static double GetLocalGameTime()
        {
            // Unscaled time keeps advancing while Time.timeScale is changed or zero, so slowing or
            // pausing the game does not slow the countdown.
            return Time.unscaledTime;
        }
        
        
        public virtual void Load(IGameSave saveGame, String key)
        {
            // A missing key yields zero, which loads the timer as stopped and takes it off the
            // running list.
            this._FinishServerTimestamp = saveGame.GetDouble(key, ZERO_TIMESTAMP);

            this.UpdateFinishLocalTime();
            CheckTimerInAllTimersList(this);
        }

        public virtual void Save(IGameSave saveGame, String key)
        {
            saveGame.SetDouble(key, this._FinishServerTimestamp);
        }

        public virtual bool IsTimerRunning()
        {
            return IsRunning;
        }

        public virtual float GetRemainingTimeSecons()
        {
            return CalcRemainingSeconds();
        }

        public float CalcRemainingSeconds()
        {
            float result;
            if(this.IsRunning)
            {
                // Not clamped: once the finish time has passed but the timer has not been stopped,
                // the result is negative.
                result = (float)(this._FinishLocalTime - GetLocalGameTime());
            }
            else
            {
                result = 0;
            }
            return result;
        }

        public void StartTimer(int durationSecs)
        {
            // With durationSecs 0 the finish time is the current server time, which is how
            // FastForwardTimerToNow uses it.
            this._FinishServerTimestamp = GetServerTimestamp() + durationSecs;
            this.UpdateFinishLocalTime();
            CheckTimerInAllTimersList(this);
        }

        public void StopTimer()
        {
            this._FinishServerTimestamp = ZERO_TIMESTAMP;
            this.UpdateFinishLocalTime();
            CheckTimerInAllTimersList(this);
            // Calling UpdateTimer after stopping clears CanFinishTimedOperation and re-arms
            // _OnReachZeroOnce, because the timer no longer counts as running.
            this.UpdateTimer();
        }

        /// <summary>
        /// Manipulates timer - moves finish time to now(so that the timer has zero elapsed time left.
        /// </summary>
        public void FastForwardTimerToNow()
        {
            if(this.IsRunning && CalcRemainingSeconds() > 0)
            {
                StartTimer(0);
            }
        }

        /// <summary>
        /// Manipulates timer - moves finish time so that the timer has elapsed time remainingTimeMultiplier-times of current remaining time
        /// </summary>
        public void FastForwardRemainingTime(float remainingTimeMultiplier)
        {
            this.UpdateFinishLocalTime();//I need to calculate this, because some count down property values may changed just right now (from upgrade for example)

            float remainingSeconds = CalcRemainingSeconds();
            if(remainingSeconds > 0)
            {
                float newRemainingSeconds = remainingSeconds * remainingTimeMultiplier;
                // Example: with 100 seconds left and a multiplier of 0.25, 25 seconds remain and
                // the finish timestamp moves 75 seconds earlier. A multiplier above 1 moves it
                // later.
                this._FinishServerTimestamp -= (remainingSeconds - newRemainingSeconds);
                this.UpdateFinishLocalTime();
            }
        }

        private void UpdateFinishLocalTime()
        {
            this._FinishLocalTime = ZERO_TIMESTAMP;
            if (this._FinishServerTimestamp > ZERO_TIMESTAMP)
            {
                // The gap between finish time and current server time is carried over to the local
                // clock. A finish timestamp of zero leaves the local finish at zero.
                double differenceSecs = (this._FinishServerTimestamp - GetServerTimestamp());
                this._FinishLocalTime = GetLocalGameTime() + differenceSecs;
            }
        }

        private  void UpdateTimer()
        {
            CanFinishTimedOperation = false;

            if(this.IsRunning && CalcRemainingSeconds() <= 0f)
            {
                // Timer ran out
                UpdateFinishLocalTime();//server time could change and our local time might not be up to date - we check again against updated server probbaly now
                if(CalcRemainingSeconds() <= 0f)
                {   
                    // The remaining seconds are still <= 0, which means that the finish timer is really now in the past.
                    // We can only really trust the value of CalcRemainingSeconds if we recompute the timer with current server time...
                    CanFinishTimedOperation = true;

                    if(_OnReachZero != null)
                        _OnReachZero(this);

                    if(this._OnReachZeroOnce != null && !this._CalledReachZeroOnce)
                    {
                        _CalledReachZeroOnce = true;
                        
                        this._OnReachZeroOnce(this);
                    }
                }
                else
                {
                    _CalledReachZeroOnce = false;
                }
            }
            else
            {
                _CalledReachZeroOnce = false;
            }
        }
        
        public static void UpdateAllTimers()
        {
            // The loop is index-based because stopped or null timers are removed in place;
            // decrementing i keeps the next timer from being skipped.
            for(int i = 0; i < _AllTimers.Count; ++i)
            {
                var timer = _AllTimers[i];

                if (timer == null || !timer.IsRunning)
                {
                    _AllTimers.RemoveAt(i);
                    --i;
                    continue;
                }
                
                timer.UpdateTimer();    
            }
        }

        static void CheckTimerInAllTimersList(GameDataTimer timer)
        {
            if (timer.IsRunning)
            {
                if(_AllTimers.Contains(timer) == false)
                {
                    _AllTimers.Add(timer);
                }
            
                // Clean out possible nulls
                _AllTimers.RemoveAll(t => t == null);

                // The list is re-sorted with MathUtils.Compare on finish server timestamps each
                // time a running timer is loaded, started or stopped.
                _AllTimers.Sort((a, b) => MathUtils.Compare(a._FinishServerTimestamp, b._FinishServerTimestamp));
            }
            else
            {
                // A stopped timer is dropped here, so UpdateAllTimers no longer updates it.
                _AllTimers.Remove(timer);
            }
        }
    }
}
