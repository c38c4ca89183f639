/*
 * Shows one gate model out of a list of level-tagged prefabs, chosen from a gate building level.
 * In a multiplayer combat scene, Start reads that level once. During defense evaluation it is the
 * player's own gate level, and otherwise it is the matchmaking opponent's. In the military base,
 * Start instead subscribes to base-mode and opponent-found events, which update the level and
 * re-pick the prefab. OnDestroy removes those handlers, guarded by _IsInMilitaryBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class GateLevelVisualiser : MonoBehaviour
    {
        private const string TAG = "GateLevelVisualiser: ";

        [Serializable]
        public struct GateLevelVisual
        {
            public int _Level;
            public GameObject _Prefab;
        }

        [SerializeField]
        private List<GateLevelVisual> _GateLevels = new List<GateLevelVisual>();

        private int _CurrentGateLevel;
        private bool _IsInMilitaryBase;

        private void Start()
        {
            MultiplayerCombatSceneController multiCombatController = CombatSceneController.Get() as MultiplayerCombatSceneController;
            if (multiCombatController != null)
            {
                if (multiCombatController.IsEvaluationOnly)
                {
                    _CurrentGateLevel = GameData.Get().GateBuildingDataHandler.BuildingLevel;
                }
                else
                {
                    if (GameController.Get().CurrentMatchmakingPlayer == null)
                        Debug.LogError(TAG + "Matchmaking player is null while not evaluating defenses!");
                    _CurrentGateLevel = GameController.Get().CurrentMatchmakingPlayer.GateBuildingLevel;
                }
            }
            else if (MilitaryBaseController.Get() != null)
            {
                // Records the subscription so OnDestroy unsubscribes only what was subscribed; the
                // level stays 0 until one of the events arrives.
                _IsInMilitaryBase = true;

                MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;
                MilitaryBaseController.Get().OnMatchmakingOppfound += OnMatchmakingOponnentfound;
            }

            ActivateVisualPrefab();
        }

        private void OnDestroy()
        {
            if (_IsInMilitaryBase && MilitaryBaseController.Get() != null)
            {
                MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;
                MilitaryBaseController.Get().OnMatchmakingOppfound -= OnMatchmakingOponnentfound;
            }
        }

        /// <summary>
        /// Hides every prefab, then shows the last list entry whose _Level is at most the current
        /// level, or entry 0 when none qualifies, so the list must hold at least one entry.
        /// Example: levels 1, 3, 5 with current level 4 pick index 1, while current level 0 picks
        /// index 0.
        /// </summary>
        private void ActivateVisualPrefab()
        {
            int usableIndex = 0;

            for (int i = 0; i < _GateLevels.Count; ++i)
            {
                GateLevelVisual gateVisual = _GateLevels[i];
                if (gateVisual._Level <= _CurrentGateLevel)
                    usableIndex = i;
                _GateLevels[i]._Prefab.SetActive(false);
            }

            _GateLevels[usableIndex]._Prefab.SetActive(true);
        }

        private void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
        {
            if (newMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense) // Prepare for self evaluation (defense)
            {
                _CurrentGateLevel = GameData.Get().GateBuildingDataHandler.BuildingLevel;
                ActivateVisualPrefab();
            }
        }

        private void OnMatchmakingOponnentfound(CloudMatchmakingPlayer matchmakingPlayer)
        {
            _CurrentGateLevel = matchmakingPlayer.GateBuildingLevel;
            ActivateVisualPrefab();
        }
    }
}
