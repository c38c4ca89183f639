/*
 * Tracks every registered objective and turns completions into one mission end. Register
 * subscribes to each objective's completion and counts the required ones per side. A required
 * success lowers its side's count and ends the mission when the count reaches zero, while a
 * required failure ends it at once. Update also ends the mission as a loss when the combat scene
 * says it can no longer be won. MissionEnded acts once: in a defense evaluation it leaves to the
 * base after five seconds, and otherwise it sends a MissionEndAction through this object's
 * ActionCentral.
 */
using Quanolix.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class ObjectiveManager : GameObjectManager<Objective, ObjectiveManager>
    {
        public List<Objective> AllObjectives
        {
            get { return ObjectList; }
        }

        /// <summary>
        /// Required objectives of each side that have not yet succeeded.
        /// </summary>
        private int NumRequiredFriendlyObjectives = 0;
        private int NumRequiredEnemyObjectives = 0;

        private bool _MissionEnded = false;

        #region Init/Destroy
        protected override void Awake()
        {
            base.Awake();            
    
            GameObjectTag = "Objective";
        }
        #endregion

        void Update()
        {
            // Polled every frame; the guard in MissionEnded keeps this from ending the mission
            // twice.
            if(!CombatSceneController.Get().CanWinMission())
            {
                MissionEnded(false);
            }
        }

        #region Functions
        public override bool Register(Objective objective)
        {
            base.Register(objective);
            objective.OnCompleted += OnCompleted;
            if (objective._RequiredForMissionSuccess)
            {
                // Every team other than Enemy counts as friendly.
                if (objective._ForTeam == Team.Enemy)
                {
                    NumRequiredEnemyObjectives++;
                }
                else
                {
                    NumRequiredFriendlyObjectives++;
                }
            }
    
            return true;
        }

        void OnCompleted(Objective objective)
        {
            if (objective._RequiredForMissionSuccess)
            {
                if (objective.Succeeded())
                {
                    if (objective._ForTeam == Team.Enemy)
                    {
                        NumRequiredEnemyObjectives--;
                        // Example: two required enemy objectives start the count at 2; the first
                        // success leaves 1, and the second reaches 0, so the player loses.
                        if (NumRequiredEnemyObjectives == 0)
                        {
                            // Enemy wins.
                            MissionEnded(false);
                        }
                    }
                    else
                    {
                        NumRequiredFriendlyObjectives--;
                        if (NumRequiredFriendlyObjectives == 0)
                        {
                            // Friendly wins.
                            MissionEnded(true);
                        }
                    }
                }
                else
                {
                    // A failed required enemy objective is a player win, and a failed friendly one
                    // is a loss.
                    if(objective._ForTeam == Team.Enemy)
                    {
                        MissionEnded(true);
                    }
                    else
                    {
                        MissionEnded(false);
                    }
                }
            }
        }

        protected void LoadMilitaryBase()
        {
            // Called through Invoke by name from MissionEnded.
            MissionController.Get().LeaveMission();
        }
        public void MissionEnded(bool success)
        {
            if(_MissionEnded)
            {
                return;
            }

            _MissionEnded = true;

            // Back to military base.
            // If defense evaluation.
            if (MultiplayerCombatSceneController.IsDefenseEvaluation())
            {
                // Load military base after 5 seconds, because the player didn't do there anything...
                Invoke("LoadMilitaryBase", 5.0f);
            }
            else
            {
                EndGameResult endGameResult = new EndGameResult();

                if (success)
                {
                    endGameResult.EndState = EndGameResult.EndGameState.PlayerWon;
                }
                else
                {
                    endGameResult.EndState = EndGameResult.EndGameState.PlayerLost;
                }

                // The result is reported only when an ActionCentral sits on this object; otherwise
                // an error is logged.
                ActionCentral myActionCentral = this.GetComponent<ActionCentral>();
                if (myActionCentral != null)
                {
                    myActionCentral.DoAction(MissionEndAction.Create(endGameResult));
                }
                else
                {
                    Debug.LogError(TAG() + "ActionCentral is missing on: " + this.gameObject.name);
                }
            }
        }

        #endregion
    }
}
