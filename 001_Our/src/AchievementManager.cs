/*
 * Persistent singleton that tracks which achievements are unlocked, stores them locally and
 * reports them to Google Play Games. Unlocked entries are kept as internal IDs and saved through
 * GameSaveController as one '|'-joined string. Unlock starts a coroutine that maps the internal ID
 * to a store ID through the AchievementMap and reports 100% progress. On success it records and
 * saves the ID, then raises _OnAchievementUnlocked. Syncing clears the list and replays every
 * saved ID through the same coroutine, then restores any that failed and saves again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Our
{
    public class AchievementManager : MonoBehaviour
    {
        #region constant or readonly
        private const string TAG = "AchievementManager: "; 
        private const string ACHIEVEMENTS_KEY_NAME = "achievements";
        #endregion
        #region delegate event
        public event Action<string> _OnUnLockAchievementFailed;
        public event Action<string> _OnAchievementUnlocked;
        public event Action<string> _OnAchievementRevealed;
        public event Action<string> _OnAchievementRevealFailed;
        public event Action _OnAchievementsLoaded;
        public event Action _OnAchievementsSaved;
        public event Action OnSyncAchievementsFailed;
        public event Action OnAchievementsSynced;
        #endregion

        #region field
        /// <summary>
        /// Holds internal IDs, not store IDs. It is created in Awake, so calls made before Awake
        /// would find it null.
        /// </summary>
        private List<string> _UnlockedAchievements;
        [SerializeField] private AchievementMap _Map;
        #endregion
        #region getter and setter
        public AchievementMap Map { get {return _Map; } }
        #endregion

        #region singleton pattern
        private static AchievementManager _Instance;
        public static AchievementManager Get()
        {
            return _Instance;
        }
        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Debug.Log("AchievementManager: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                // The duplicate returns before its list is created or loaded, so only the
                // surviving instance reads saved data.
                DestroyImmediate(this.gameObject);
                return;
            }
            _UnlockedAchievements = new List<string>();
            LoadAllAchievements();
        }
        #endregion



        /// <summary>
        /// Array.Find returns the first collection of that type, or null after logging an error.
        /// TryToApplyAchievement treats null as "no dependency".
        /// </summary>
        public AchievementCollectionData GetAchievement(AchievementType achievementType)
        {
            AchievementCollectionData achievement = Array.Find(Map.achievementsCollection, x => x.type == achievementType);

            if (achievement == null)
            {
                Debug.LogError("AchievementManager: supplied achievement type is not available " +achievementType);
            }
            return achievement;
        }
        public bool IsAchievementUnlocked(string achievementName)
        {
            return _UnlockedAchievements.Any(x => x == achievementName);
        }

        public void Unlock(string achievementName)
        {
            StartCoroutine(UnlockCoroutine(achievementName));
        }

        /// <summary>
        /// isDone lets callers that yield on this coroutine, such as the sync loop, wait until the
        /// platform callback has run.
        /// </summary>
        IEnumerator UnlockCoroutine(string achievementName)
        {
            bool isDone = false;
            string achievement = _Map.GetStoreDependentAchievementID(achievementName);

            // An ID with no store mapping, or one already in the list, finishes at once without
            // reporting and without raising an event.
            if (achievement != null && _UnlockedAchievements.Contains(achievementName) == false)
            {

                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievement, 100.0f, (result) =>
                {
                    // Contains is checked again because two unlock requests for the same ID can
                    // both be waiting on callbacks. Only the first one to succeed adds it and
                    // saves.
                    if (result && _UnlockedAchievements.Contains(achievementName) == false)
                    {
                        _UnlockedAchievements.Add(achievementName);
                        SaveAllAchievements();
                        if (_OnAchievementUnlocked != null) _OnAchievementUnlocked(achievementName);
                    }
                    else if (result == false)
                    {
                        if (_OnUnLockAchievementFailed != null) _OnUnLockAchievementFailed(achievementName);
                    }
                    isDone = true;
                });
            }
            else
            {
                isDone = true;
            }

            // Yields one frame at a time until the callback sets isDone. If the callback never
            // runs, the coroutine never ends.
            while (isDone == false)
            {
                yield return null;
            }
        }
        public void ShowAchievementsUI()
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
        /// <summary>
        /// Works only on IDs already in the list and reports 0 progress. It raises the revealed or
        /// reveal-failed event but leaves the list unchanged.
        /// </summary>
        IEnumerator RevealCoroutine(string achievementName)
        {
            bool isDone = false;
            string achievement = _Map.GetStoreDependentAchievementID(achievementName);

            if (achievement != null && _UnlockedAchievements.Contains(achievementName))
            {
                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievement, 0, (result) =>
                {
                    if (result)
                    {
                        if (_OnAchievementRevealed != null) _OnAchievementRevealed(achievementName);
                    }
                    else
                    {
                        if (_OnAchievementRevealFailed != null) _OnAchievementRevealFailed(achievementName);
                    }
                    isDone = true;
                });
            }
            else
            {
                isDone = true;
            }

            while (isDone == false)
            {
                yield return null;
            }
        }

        #region load and save manager
        public bool LoadAllAchievements()
        {
            bool isDone = false;

            // With no saved key, the list stays empty and the method returns false.
            // _OnAchievementsLoaded is raised in both cases.
            if (GameSaveController.Get().HasKey(ACHIEVEMENTS_KEY_NAME))
            {
                string achievements = GameSaveController.Get().GetString(ACHIEVEMENTS_KEY_NAME);
                // "A|B" splits into A and B. An empty saved string yields one empty entry.
                string[] achievementsArray = achievements.Split('|');

                _UnlockedAchievements.AddRange(achievementsArray);

                isDone = true;
            }
            else
            {
                isDone = false;
            }

            if (_OnAchievementsLoaded != null) _OnAchievementsLoaded();

            return isDone;
        }

        public void SaveAllAchievements()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The separator goes only between entries: A, B and C become "A|B|C", and an empty
            // list saves an empty string.
            for (int i = 0; i < _UnlockedAchievements.Count; ++i)
            {
                if (i < _UnlockedAchievements.Count - 1)
                {
                    stringBuilder.AppendFormat("{0}|", _UnlockedAchievements[i]);
                }
                else
                {
                    stringBuilder.Append(_UnlockedAchievements[i]);
                }
            }
            GameSaveController.Get().SetString(ACHIEVEMENTS_KEY_NAME, stringBuilder.ToString());
            if (_OnAchievementsSaved != null) _OnAchievementsSaved();
        }

        public IEnumerator SyncAllAchievementsToCurrentPlatformCoroutine()
        {

            string[] previouslyUnlockedAchievements = new string[_UnlockedAchievements.Count];

            _UnlockedAchievements.CopyTo(previouslyUnlockedAchievements);
            // Clearing the list is what lets UnlockCoroutine report each ID again, since it skips
            // IDs the list already holds.
            _UnlockedAchievements.Clear();

            foreach (string ach in previouslyUnlockedAchievements)
            {
                // Each unlock finishes before the next starts, so reports go out one at a time.
                yield return StartCoroutine(UnlockCoroutine(ach));
            }
            // Success means every name was re-added; a failed or unmapped name lowers the count
            // and is restored to the list afterwards.
            bool allSynced = _UnlockedAchievements.Count == previouslyUnlockedAchievements.Length;
            foreach (string ach in previouslyUnlockedAchievements)
            {
                // Restores IDs whose report failed or had no mapping, so a failed sync never loses
                // local progress.
                if (_UnlockedAchievements.Contains(ach) == false) _UnlockedAchievements.Add(ach);
            }
            SaveAllAchievements();
            if (allSynced)
            {
                Debug.Log(TAG + previouslyUnlockedAchievements.Length);
                if (OnAchievementsSynced != null) OnAchievementsSynced();
            }
            else
            {
                Debug.Log("AchievementManager:  failed");
                if (OnSyncAchievementsFailed != null) OnSyncAchievementsFailed();
            }
        }
        #endregion

        public void SyncAllAchievementsToCurrentPlatform()
        {
            StartCoroutine(SyncAllAchievementsToCurrentPlatformCoroutine());
        }
    }
}
