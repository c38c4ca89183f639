/*
 * Collects the skill lists that a parent data object registers, pairs skills that share an unlock
 * level, and answers pairing, modifier and elite status queries for them. Initialize checks that
 * the parent owns this tree, loads the elite flag, rebuilds the pairing through RebuildSkillTree
 * and then initializes every skill, so skills can find their partners through FindPairedSkill.
 * Skills report their activation back through OnSkillStartedActivating and OnSkillActivated, which
 * forward to the parent and to listeners. Elite status is bought with hard currency, saved under
 * the tree's prefix, and fast-forwards running activation timers.
 */
using Our.UI;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Our
{
    public class SkillTree
    {
        const string TAG = "SkillTree: ";
        const string _EliteStatusUnlockedSaveKeyBase = "{0}/EliteStatusUnlocked";

        /// <summary>
        /// When skill Activtes!
        /// </summary>
        public SkillDataHandlerBase.OnSkillActivtedDelegate _OnSkillActivated;
        
        /// <summary>
        /// When skill started activation process. Paying for skill
        /// </summary>
        public SkillDataHandlerBase.OnSkillStartedActivatingDelegate _OnSkillStartedActivating;
        
        /// <summary>
        /// Skill Storage
        /// </summary>
        readonly List<IList> _SkillLists = new List<IList>();
        
        /// <summary>
        /// Skill of each soldier, but by level
        /// </summary>
        readonly List<LevelData> _LevelSkillList = new List<LevelData>();

        /// <summary>
        /// Set by Initialize, and the elite status save key is built from it.
        /// </summary>
        string _SaveKeyPrefix;
        IGameDataWithSkillTree _GameDataWithSkillTree;
        /// <summary>
        /// True only while the parent's OnRegisterSkillLists runs, which is the only time
        /// RegisterSkillList accepts lists.
        /// </summary>
        bool _RegisteringSkillLists;

        public List<IList> SkillLists { get { return _SkillLists; } }
        public List<LevelData> LevelSkillList { get { return _LevelSkillList; } }

        public void Initialize(string saveKeyPrefix, IGameDataWithSkillTree gameDataWithSkillTree)
        {
            if (gameDataWithSkillTree.SkillTree != this)
            {
                Debug.LogError(TAG + "Initializing skill tree with bad parent!", gameDataWithSkillTree as UnityEngine.Object);
                return;
            }

            _GameDataWithSkillTree = gameDataWithSkillTree;
            _SaveKeyPrefix = saveKeyPrefix;

            // A missing save entry reads as 0, so elite status starts locked.
            EliteStatusUnlocked = GameSaveController.Get().GetInt(GetEliteStatusUnlockedSaveKey(), 0) != 0;

            RebuildSkillTree(_GameDataWithSkillTree);

            for (var i = 0; i < _SkillLists.Count; ++i)
            {
                var skillList = _SkillLists[i];
                for (var j = 0; j < skillList.Count; ++j)
                {
                    // Every entry is expected to be a SkillDataHandlerBase; the cast gives null
                    // for anything else, and the call then throws.
                    var skill = skillList[j] as SkillDataHandlerBase;

                    skill.Initialize(saveKeyPrefix, gameDataWithSkillTree);
                }
            }

            // Runs after the skills are initialized, so each one has loaded its timer before being
            // fast-forwarded.
            if (EliteStatusUnlocked == true)
                UpdateForEliteStatus();
        }

        public void RegisterSkillList(IList skillList)
        {
            if (!_RegisteringSkillLists)
            {
                Debug.LogError(TAG + "Registering skill list while skill lists are not requested!");
                return;
            }

            _SkillLists.Add(skillList);
        }

        public void RebuildSkillTree(IGameDataWithSkillTree gameDataWithSkillTree)
        {
            if (gameDataWithSkillTree.SkillTree != this)
            {
                Debug.LogError(TAG + "Using bad Game Data With Skill Tree!", gameDataWithSkillTree as UnityEngine.Object);
                return;
            }

            if (_RegisteringSkillLists)
            {
                Debug.LogError(TAG + "Already rebuilding skill tree!", gameDataWithSkillTree as UnityEngine.Object);
                return;
            }

            _GameDataWithSkillTree = gameDataWithSkillTree;

            // Lists from an earlier build are dropped, so the parent must register every list
            // again inside the callback below.
            _SkillLists.Clear();

            _RegisteringSkillLists = true;
            gameDataWithSkillTree.OnRegisterSkillLists();
            _RegisteringSkillLists = false;

            LevelSkillList.Clear();

            for (var i = 0; i < _SkillLists.Count; ++i)
            {
                var skillList = _SkillLists[i];
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skill = skillList[j] as SkillDataHandlerBase;

                    // Pairs skills with equal unlock levels in registration order: a skill fills
                    // the first entry of its level whose _SkillB is empty, or starts a new entry
                    // as _SkillA. Example: three skills at level 5 give one pair plus one entry
                    // holding only the third skill.
                    var levelDataIndex = LevelSkillList.FindIndex((d) => d._SkillB == null && d.Level == skill._MinLevelToUnlock);
                    if (levelDataIndex.IsValidIndex())
                    {
                        var levelData = LevelSkillList[levelDataIndex];
                        levelData._SkillB = skill;
                        // LevelData is a struct, so the changed copy must be written back into the
                        // list.
                        LevelSkillList[levelDataIndex] = levelData;
                    }
                    else
                    {
                        var newLevelData = new LevelData();
                        newLevelData.Level = skill._MinLevelToUnlock;
                        newLevelData._SkillA = skill;
                        LevelSkillList.Add(newLevelData);
                    }
                }
            }

            // Sorted ascending by level, and GetMinUnlockLevel relies on the first entry having
            // the lowest level.
            LevelSkillList.Sort((a, b) => a.Level - b.Level);
        }

        public LevelData FindSkillLevelDataWithSkill(SkillDataHandlerBase skillDataHandler)
        {
            return LevelSkillList.Find((d) => d._SkillA == skillDataHandler || d._SkillB == skillDataHandler);
        }

        public SkillDataHandlerBase FindPairedSkill(SkillDataHandlerBase skillDataHandler)
        {
            var levelData = FindSkillLevelDataWithSkill(skillDataHandler);
            // Returns the other skill of the entry: _SkillB for an _SkillA, and _SkillA for a
            // _SkillB. An unpaired skill gets null. A skill in no entry also gets null, because
            // Find returns a default LevelData with both fields null.
            return levelData._SkillA != skillDataHandler ? levelData._SkillA : levelData._SkillB;
        }

        /// <summary>
        /// Calls skill change delegate
        /// </summary>
        /// <param name="activatedSkillDataHandler"></param>
        public void OnSkillStartedActivating(SkillDataHandlerBase activatedSkillDataHandler)
        {
            // Skill started activating
            if (_OnSkillStartedActivating != null)
                _OnSkillStartedActivating(activatedSkillDataHandler);
        }

        /// <summary>
        /// Calls skill change delegate
        /// </summary>
        /// <param name="activatedSkillDataHandler"></param>
        public void OnSkillActivated(SkillDataHandlerBase activatedSkillDataHandler)
        {
            // Skill has been activated
            _GameDataWithSkillTree.OnSkillActivated(activatedSkillDataHandler);

            // The parent hears of the activation before the tree's own listeners.
            if (_OnSkillActivated != null)
                _OnSkillActivated(activatedSkillDataHandler);
        }

        /// <summary>
        /// Combines modifiers with all skill tree property modifiers.
        /// Base skill tree version is for all skill base dobject types!
        /// </summary>
        public object CombineSkillPropertyModifiers(object propertyModifiers)
        {
            // With null include and exclude, only activated skills are combined.
            return CombineSkillPropertyModifiers(propertyModifiers, null, null);
        }

        /// <summary>
        /// Combines modifiers with all skill tree property modifiers.
        /// </summary>
        public object CombineSkillPropertyModifiers(object propertyModifiers, SkillDataHandlerBase skillDataHandler)
        {
            // Previews the given skill as if it were active. It is included even when inactive and
            // its partner is left out, as happens on activation, which deactivates the partner.
            var pairedSkill = skillDataHandler != null ? FindPairedSkill(skillDataHandler) : null;

            return CombineSkillPropertyModifiers(propertyModifiers, skillDataHandler, pairedSkill);
        }

        public int CalculateSkillPairCountForLevel(int level)
        {
            // Counts entries, not skills, so a pair counts as one. Example: entries at levels 2, 5
            // and 8 give 2 for level 6.
            return LevelSkillList.CalculateCount((d) => d.Level <= level);
        }

        object CombineSkillPropertyModifiers(object propertyModifiers, SkillDataHandlerBase includeSkillDataHandler, SkillDataHandlerBase excludeSkillDataHandler)
        {
            for (var i = 0; i < SkillLists.Count; ++i)
            {
                var skillList = SkillLists[i];
                for (var j = 0; j < skillList.Count; ++j)
                {
                    var skill = skillList[j] as SkillDataHandlerBase;
                    if (skill != null && skill != excludeSkillDataHandler)
                    {
                        // Each skill's CombinePropertyModifiers gets the result of the previous
                        // one, so the skills chain in list order and whatever object a skill
                        // returns is passed on.
                        if (skill.IsActivated || skill == includeSkillDataHandler)
                        {
                            propertyModifiers = skill.CombinePropertyModifiers(propertyModifiers);
                        }
                    }
                }
            }

            return propertyModifiers;
        }

        public SoldierDataHandlerBase.SpecialAbilityDataBase GetModifiedSpecialAbilityData(SoldierDataHandlerBase.SpecialAbilityDataBase specialAbilityData)
        {
            // Works on a copy, so the caller's record is left unchanged.
            var modifiedSpecialAbilityData = specialAbilityData.Copy();

            for (var i = 0; i < SkillLists.Count; ++i)
            {
                var skillList = SkillLists[i];
                for (var j = 0; j < skillList.Count; ++j)
                {
                    // Only SoldierSkillDataHandlerBase skills carry special ability modifiers;
                    // other skill types fall out of the cast and are skipped.
                    var skill = skillList[j] as SoldierSkillDataHandlerBase;
                    if (skill != null && skill.IsActivated)
                    {
                        modifiedSpecialAbilityData.Modify(skill._SpecialAbilityPropertiesModifiers);
                    }
                }
            }

            return modifiedSpecialAbilityData;
        }

        public int GetMinUnlockLevel()
        {
            // Returns 0 when no skill is registered.
            return !LevelSkillList.IsEmptyOrNull() ? LevelSkillList[0].Level : 0;
        }

        public bool EliteStatusUnlocked { get; private set; }
        
        public bool CanUnlockEliteStatus()
        {
            return !EliteStatusUnlocked;
        }

        public void UnlockEliteStatus()
        {
            // Pays in hard currency first. ExecuteUnlockEliteStatus runs as the callback and
            // checks again that elite status is not yet unlocked.
            if (CanUnlockEliteStatus())
                GamePurchaseManager.Get().PurchaseForHardCurrency(_GameDataWithSkillTree.EliteStatusPurchaseConfig, _GameDataWithSkillTree.EliteStatusPurchaseCostConfig, ExecuteUnlockEliteStatus);
        }

        bool ExecuteUnlockEliteStatus()
        {
            var success = CanUnlockEliteStatus();
            if (success)
            {
                // The flag is saved before it is set in memory. Then running activation timers are
                // fast-forwarded, the parent is told and the listeners fire.
                GameSaveController.Get().SetInt(GetEliteStatusUnlockedSaveKey(), 1);
                EliteStatusUnlocked = true;

                UpdateForEliteStatus();

                _GameDataWithSkillTree.OnUnlockedEliteStatus();

                if (_OnEliteStatusUnlocked != null)
                    _OnEliteStatusUnlocked();
            }
            else
            {
                MessageBoxScreen.ShowMessage("Instant specialization change is already unlocked for this soldier!", MessageBoxScreen.MessageIconType.Warning);
            }

            return success;
        }
        
        string GetEliteStatusUnlockedSaveKey()
        {
            return _EliteStatusUnlockedSaveKeyBase.Format_(_SaveKeyPrefix);
        }

        public delegate void OnEliteStatusUnlockedDelegate();

        public OnEliteStatusUnlockedDelegate _OnEliteStatusUnlocked;

        void UpdateForEliteStatus()
        {
            if (EliteStatusUnlocked == true)
            {
                for (var i = 0; i < SkillLists.Count; ++i)
                {
                    var skillList = SkillLists[i];
                    for (var j = 0; j < skillList.Count; ++j)
                    {
                        var skill = skillList[j] as SkillDataHandlerBase;

                        skill.UpdateForEliteStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Holds one unlock level with up to two skills. RebuildSkillTree always sets _SkillA, and
        /// sets _SkillB only for the second skill of that level.
        /// </summary>
        public struct LevelData
        {
            public int Level;
            public SkillDataHandlerBase _SkillA;
            public SkillDataHandlerBase _SkillB;
        }
    }
}
