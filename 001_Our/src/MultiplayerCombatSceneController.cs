/*
 * Combat scene controller for multiplayer fights. Start loads the matchmaking opponent's defenses
 * when one is set, or else the local player's own defenses as an evaluation run. Counts of
 * lootable emplacement objects rise through the two public callbacks. For a non-evaluation online
 * battle, OnMissionEnd sends the result and counts to CloudMultiplayer.EndGame. TriggerGameEnd
 * then waits frame by frame until the callback either stores a battle result or marks failure, and
 * only then swaps the gameplay screen for the result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DalviVex;
using Newtonsoft.Json.Linq;
using Our.UI;

namespace Our
{
    public class MultiplayerCombatSceneController : CombatSceneController
    {
        private int _LootableEmplacementObjectsCount;
        private int _DestroyedLootableEmplacementObjectsCount;

        // MP response on end game.
        private CloudMultiplayer.BattleResult _ServerResponse;

        // Set when the end game request returns an error code.
        private bool _ServerRequestFailed;

        /// <summary>
        /// Defaults to true and is overwritten in Start, depending on whether a matchmaking player
        /// exists.
        /// </summary>
        protected bool _IsEvaluationOnly = true;

        #region Properties
        public CloudMultiplayer.BattleResult ServerBattleResult
        {
            get { return _ServerResponse; }
        }

        public bool IsEvaluationOnly
        {
            get { return _IsEvaluationOnly; }
        }
        #endregion

        #region Static Methods
        public static MultiplayerCombatSceneController Get()
        {
            // Null when the current scene controller is of another type.
            return _Instance as MultiplayerCombatSceneController;
        }

        public static bool IsDefenseEvaluation()
        {
            MultiplayerCombatSceneController controller = _Instance as MultiplayerCombatSceneController;

            if (controller != null && controller.IsEvaluationOnly)
                return true;

            return false;
        }
        #endregion

        protected override void Start()
        {
            base.Start();

            var matchmakingPlayer = GameController.Get().CurrentMatchmakingPlayer;

            if (matchmakingPlayer != null)
            {
                // Load the enemy deployment
                _IsEvaluationOnly = false;

                DefenseGrid.LoadDefenses(matchmakingPlayer.DefenseGrid, matchmakingPlayer.EmplacementLevels);
            }
            else
            {
                // Load the local player deployment, because we're evaluating the defenses
                _IsEvaluationOnly = true;

                DefenseGrid.LoadPlayerDefenses();
            }
        }

        void OnDestroy()
        {
            // Clearing the opponent means the next multiplayer scene evaluates the player's own
            // defenses unless a new opponent is set.
            GameController.Get().CurrentMatchmakingPlayer = null;
        }

        protected override void OnMissionEnd(MissionEndAction action)
        {
            base.OnMissionEnd(action);

            // Do not report score to server if mission was done in evaluation or
            // if playtesting without registered user!
            if(IsEvaluationOnly || GameSaveController.Get().UseOfflineSave)
                return;

            // Both flags are reset before sending, so the wait in TriggerGameEnd depends only on
            // this request.
            _ServerResponse = null;
            _ServerRequestFailed = false;

            EndGameResult.EndGameState state = action.Result.EndState;
            // Only PlayerWon reports WON; every other end state reports LOST.
            bool success = state == EndGameResult.EndGameState.PlayerWon;

            // gatedmg is a whole percent, truncated: a relative damage of 0.756 becomes 75.
            JObject gameResult = new JObject(
                new JProperty("objcount", _LootableEmplacementObjectsCount),
                new JProperty("dstrcount", _DestroyedLootableEmplacementObjectsCount),
                new JProperty("gatedmg", (int)(DestroyGateObjective.Get().GetRelativeDamage() * 100)),
                new JProperty("time", GetCurrentMissionTimeSeconds())
                );
            CloudMultiplayer.Get().EndGame(success ? CloudMultiplayer.Result.WON : CloudMultiplayer.Result.LOST, gameResult,
                (code, data) =>
                {
                    if(code == GCRetCode.OK)
                    {
                        _ServerResponse = CloudMultiplayer.BattleResult.CreateFromJSON(data as JObject);
                    }
                    else
                    {
                        // The global handler is switched on just for this error report and then
                        // set back to its earlier value.
                        bool handlerEnabled = Cloud.Get().GlobalEventHandlerEnabled;
                        if(!handlerEnabled)
                        {
                            Cloud.Get().GlobalEventHandlerEnabled = true;
                        }

                        Cloud.Get().GlobalEventHandler(code, true);
                        Cloud.Get().GlobalEventHandlerEnabled = handlerEnabled;
                        // Lets the wait loop in TriggerGameEnd finish when no result will arrive.
                        _ServerRequestFailed = true;
                    }
                });
        }

        /// <summary>
        /// The wait condition mirrors the early return in OnMissionEnd, so it waits only when a
        /// request was actually sent.
        /// </summary>
        protected override IEnumerator TriggerGameEnd()
        {
            // Wait for server response
            if (!GameSaveController.Get().UseOfflineSave && !IsEvaluationOnly)
            {
                // Waits with no timeout until the response or a server error arrives.
                while(_ServerResponse == null && !_ServerRequestFailed)
                {
                    yield return null;
                }
            }

            GameplayScreen.Get().CloseScreen();
            ResultScreen.Get().OpenScreen();
        }

        public void OnLootableEmplacementObjectAdded()
        {
            ++_LootableEmplacementObjectsCount;
        }

        public void OnLootableEmplacementObjectDestroyed()
        {
            ++_DestroyedLootableEmplacementObjectsCount;
        }
    }
}
