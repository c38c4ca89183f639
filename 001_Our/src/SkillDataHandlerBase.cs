/*
 * Holds one purchasable skill: its editor settings, its saved activated flag and the timer of its
 * activation. Initialize must run first, because it builds the save key prefix, loads the flag and
 * the timer, and hooks the timer's finish. ActivateSkill charges the cost and, through
 * ExecuteActivateSkill, starts the timer. When the timer finishes, UpdateSkillActivatingTimer
 * marks this skill activated and deactivates the skill paired with it in the parent's skill tree.
 * Subclasses decide through CombinePropertyModifiers how an active skill changes a modifier
 * object.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SkillDataHandlerBase
    {
        const string TAG = "SkillDataHandlerBase: ";
        /// <summary>
        /// These are save key templates whose slot is filled with SaveKeyPrefixWithID, so each
        /// skill gets its own Activated and Timer entries.
        /// </summary>
        const string _ActivatedSaveKeyBase      = "{0}/Activated";
        const string _ActivatingTimerSaveKeyBase = "{0}/Timer";

		#region Skill Configuration
        // Runtime battle game settings.

        [SerializeField]
        [JsonProperty]
        public string _SkillID;

        [SerializeField]
        [JsonProperty]
        [FormerlySerializedAs("_SkillName")]
        public string _SkillNameLocKey;

        [SerializeField]
        [JsonProperty]
        [FormerlySerializedAs("_SkillDescription")]
        public string _SkillDescriptionLocKey;

        /// <summary>
        /// Minimal level for this skill to be unlocked.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        [Tooltip("Minimal level for this skill to be unlocked.")]
        public int _MinLevelToUnlock;

        /// <summary>
        /// Cost to activate this skill.
        /// </summary>
        [SerializeField]
        [Tooltip("Cost to activate this skill.")]
        [JsonProperty]
        public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _ActivateCostConfig;

        /// <summary>
        /// Time to activate this skill after purchase. [s]
        /// </summary>
        [SerializeField]
        [TimeAttribute(TimeAttribute.ValueType.Seconds)]
        [Tooltip("Time to activate this skill after purchase. [s]")]
        [JsonProperty]
        public int _TimeToActivate;

        /// <summary>
        /// Skill Icon used to identify the skill.
        /// Can be used by sold icons - which will be crew assigned icons.
        /// The icon size is 128x128 by default.
        /// </summary>
        [SerializeField]
        public Sprite _SkillIcon;
        

        /// <summary>
        /// When skill Activtes!
        /// </summary>
        public delegate void OnSkillActivtedDelegate(SkillDataHandlerBase activatedSkill);
        public OnSkillActivtedDelegate _OnSkillActivated;
        
        
        /// <summary>
        /// When skill was deactivated. When skill or a paired skill activates!
        /// </summary>
        public delegate void OnSkillDeactivatedDelegate(SkillDataHandlerBase activatedSkill);
        /// <summary>
        /// Raised only by DeactivateSkill, and only when the skill had been activated.
        /// </summary>
        public OnSkillDeactivatedDelegate _OnSkillDeactivated;

        /// <summary>
        /// When a paired skill to this skill was activated, and this skill was deactivated!
        /// </summary>
        public OnSkillDeactivatedDelegate _OnPairedSkillActivated;

        /// <summary>
        /// When skill started activation process.
        /// </summary>
        public delegate void OnSkillStartedActivatingDelegate(SkillDataHandlerBase activatedSkill);
        public OnSkillStartedActivatingDelegate _OnSkillStartedActivating;

        /// <summary>
        /// When a paired skill to this skill started activation process.
        /// </summary>
        public OnSkillStartedActivatingDelegate _OnPairedSkillStaredActivating;
        
		#endregion Skill Configuration

        public IGameDataWithSkillTree ParentGameData { get; private set; }
        /// <summary>
        /// Cached save key prefix combined with currently set skill ID.
        /// </summary>
        protected string SaveKeyPrefixWithID { get; private set; }
        public bool IsActivated { get; private set; }
        /// <summary>
        /// The timer is readonly and created in the constructor, so it exists before Initialize
        /// loads its saved state.
        /// </summary>
        readonly GameDataTimer _ActivatingTimer;

        protected SkillDataHandlerBase() 
        {
            _SkillID    = string.Empty;
            _SkillNameLocKey    = string.Empty;
            _SkillDescriptionLocKey    = string.Empty;
            
            // Defaults for a new skill: unlocked from level 1, with a five second activation wait.
            _MinLevelToUnlock   = 1;
            _ActivateCostConfig = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();
            _TimeToActivate     = 5;
            
            _ActivatingTimer = new GameDataTimer();
        }

        public abstract object CombinePropertyModifiers(object propertyModifiers);

        public virtual void Initialize(string saveKeyPrefix, IGameDataWithSkillTree parentGameData)
        {
            // Example: prefix Soldiers and ID Boost give Soldiers/Boost. Both save keys therefore
            // depend on _SkillID being set before this call.
            SaveKeyPrefixWithID = saveKeyPrefix + "/" + _SkillID;
            
            ParentGameData  = parentGameData;

            // A missing save entry reads as 0, so a skill starts inactive.
            IsActivated = GameSaveController.Get().GetInt(GetActivatedSaveKey(), 0) != 0;
            
            _ActivatingTimer.Load(GameSaveController.Get(), GetActivatingTimerSaveKey());
            // The timer's finish is routed to UpdateSkillActivatingTimer, which completes the
            // activation.
            _ActivatingTimer._OnReachZero += OnSkillActivatingTimerFinished;
        }

        /// <summary>
        /// An activated paired skill does not block activation; only a paired skill still in its
        /// activation wait does. This keeps the two skills of a pair from running their timers
        /// together.
        /// </summary>
        public bool CanActivateSkill()
        {
            var pairedSkill = FindPairedSkill();
            var isPairedSkillActivating = pairedSkill != null && pairedSkill._ActivatingTimer.IsRunning;

            var isLocked = IsLocked();
            var isActivatingInProgress = IsActivatingInProgress();

            return !IsActivated && !isLocked && !isActivatingInProgress && !isPairedSkillActivating;
        }

        public bool IsActivatingInProgress()
        {
            return _ActivatingTimer.IsRunning;
        }

        public bool IsPairedSkillActivated()
        {
            var pairedSkill = FindPairedSkill();
            return pairedSkill != null && pairedSkill.IsActivated;
        }

        public SkillDataHandlerBase FindPairedSkill()
        {
            return ParentGameData.SkillTree.FindPairedSkill(this);
        }

        public bool IsLocked()
        {
            // Example: with _MinLevelToUnlock 3, the skill is locked at parent levels 1 and 2 and
            // open from level 3 on.
            return ParentGameData.CurrentLevel < _MinLevelToUnlock;
        }

        /// <summary>
        /// Payment comes first. ExecuteActivateSkill is handed over as the callback and checks
        /// CanActivateSkill again before starting anything.
        /// </summary>
        public void ActivateSkill()
        {
            var purchaseSoftCurrencyConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
            purchaseSoftCurrencyConfig._BadIcon = ParentGameData.SkillPurchaseBadIcon;

            GamePurchaseManager.Get().PurchaseForSoftCurrency(purchaseSoftCurrencyConfig, _ActivateCostConfig, ExecuteActivateSkill);
        }

        public void DeactivateSkill()
        {
            // The flag is cleared and saved even when it was already false, but the callback fires
            // only on a real change.
            var wasActivated = IsActivated;
            IsActivated = false;

            DeactivateSkillSave();

            if (wasActivated && _OnSkillDeactivated != null)
                _OnSkillDeactivated(this);
        }

        public void UpdateForEliteStatus()
        {
            if (ParentGameData.SkillTree.EliteStatusUnlocked && _ActivatingTimer.IsRunning)
                _ActivatingTimer.FastForwardTimerToNow();
        }

        private bool ExecuteActivateSkill()
        {
            var success = CanActivateSkill();
            if (success)
            {
                var pairedSkill = FindPairedSkill();
                
                var time = _TimeToActivate;
                // The wait applies only when switching away from an active paired skill without
                // elite status; a first pick or an elite owner gets a zero-length timer. Example:
                // with _TimeToActivate 5 and an active partner the timer runs 5 seconds, otherwise
                // 0.
                if (ParentGameData.SkillTree.EliteStatusUnlocked == true || pairedSkill == null || pairedSkill.IsActivated == false)
                    time = 0;

                _ActivatingTimer.StartTimer(time);
                // Saved at once under the same key that Initialize loads, so a running activation
                // is restored with the skill.
                _ActivatingTimer.Save(GameSaveController.Get(), GetActivatingTimerSaveKey());
                
                // Listeners run in this order: the tree, then this skill, then the partner's
                // paired-started callback, which receives this skill.
                ParentGameData.SkillTree.OnSkillStartedActivating(this);

                if (_OnSkillStartedActivating != null)
                    _OnSkillStartedActivating(this);

                if (pairedSkill != null && pairedSkill._OnPairedSkillStaredActivating != null)
                    pairedSkill._OnPairedSkillStaredActivating(this);
            }

            return success;
        }

        void DeactivateSkillSave()
        {
            GameSaveController.Get().SetInt(GetActivatedSaveKey(), 0);
        }

        void UpdateSkillActivatingTimer()
        {
            // Nothing happens until the timer reports that the timed operation can finish.
            if (_ActivatingTimer.CanFinishTimedOperation)
            {
                var pairedSkill = FindPairedSkill();
                if (pairedSkill != null)
                {
                    // The partner's saved flag is cleared before this skill's flag is saved as 1,
                    // so the stored flags never show both skills of the pair active during this
                    // step.
                    pairedSkill.DeactivateSkillSave();
                }

                IsActivated = true;
                
                // The timer is stopped and its stopped state saved, so loading it later does not
                // resume the wait.
                _ActivatingTimer.StopTimer();
                
                GameSaveController.Get().SetInt(GetActivatedSaveKey(), 1);
                _ActivatingTimer.Save(GameSaveController.Get(), GetActivatingTimerSaveKey());
                
                if (pairedSkill != null)
                {
                    // DeactivateSkill clears the partner in memory and fires the partner's
                    // deactivated callback only if the partner was active.
                    pairedSkill.DeactivateSkill();
                }

                // Notification order: the tree, which tells the parent, then this skill's
                // callback, then the partner's paired-activated callback with this skill as its
                // argument.
                ParentGameData.SkillTree.OnSkillActivated(this);

                if (_OnSkillActivated != null)
                    _OnSkillActivated(this);

                if (pairedSkill != null && pairedSkill._OnPairedSkillActivated != null)
                    pairedSkill._OnPairedSkillActivated(this);
            }
        }

        void OnSkillActivatingTimerFinished(GameDataTimer timer)
        {
            UpdateSkillActivatingTimer();
        }

        string GetActivatedSaveKey()
        {
            return _ActivatedSaveKeyBase.Format_(SaveKeyPrefixWithID);
        }

        string GetActivatingTimerSaveKey()
        {
            return _ActivatingTimerSaveKeyBase.Format_(SaveKeyPrefixWithID);
        }

        public IRemainingTime ActivatingTimer
        {
            get { return _ActivatingTimer; }
        }
    }
}
