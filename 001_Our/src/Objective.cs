/*
 * Base class for mission objectives. Each frame until completion, Update runs the subclass's
 * UpdateInternal hook and then checks Succeeded and Failed. When either holds, a coroutine marks
 * the objective completed and waits for the subclass's HandleCompleted. It then grants the reward
 * if Succeeded still holds and notifies OnCompleted subscribers such as ObjectiveManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public abstract class Objective : MonoBehaviour
    {
        [Serializable]
        public class Reward
        {
            public float _Health;
            public int _CommandPoints;

            public Reward() {}

            public void Award(GameObject instigator, Team forTeam)
            {
                // Health goes to the instigator's Soldier if it has one, or to every living
                // soldier of forTeam when no instigator is set.
                if(_Health > 0.0f)
                {
                    if(instigator == null)
                    {
                        foreach(var soldier in SoldierManager.Get().AllSoldiers)
                        {
                            if(soldier.IsAlive() && soldier.Team == forTeam)
                            {
                                soldier.AddHealth(_Health);
                            }
                        }
                    }
                    else
                    {
                        Soldier rewardedSoldier = instigator.GetComponent<Soldier>();
                        if(rewardedSoldier != null)
                        {
                            rewardedSoldier.AddHealth(_Health);
                        }
                    }
                }
                if(_CommandPoints > 0)
                {
                    // Command points are granted regardless of team or instigator.
                    CombatSceneController.Get().IncreaseCommandPoints(_CommandPoints);
                }
            }
        }

        public delegate void OnCompletedDelegate(Objective objective);

        public Team _ForTeam;
        public bool _RequiredForMissionSuccess = false;
        public OnCompletedDelegate OnCompleted;
        public Reward _Reward = new Reward();

        private GameObject _Instigator;

        /// <summary>
        /// Once true, Update stops polling this objective.
        /// </summary>
        private bool _Completed = false;

        #region Properties
        protected GameObject Instigator
        {
            get { return _Instigator; }
            set { _Instigator = value; }
        }

        public bool Completed
        {
            get { return _Completed; }
        }
        #endregion

        #region Functions
        protected virtual void UpdateInternal()
        {
        }

        void Update()
        {
            if(_Completed)
            {
                return;
            }

            UpdateInternal();

            if(Succeeded() || Failed())
            {
                // Started by name, so the method name must stay as is; its first step sets
                // _Completed before yielding, so Update never starts it twice.
                StartCoroutine("HandleCompletedInternal");
            }
        }

        public abstract bool Succeeded();
        public abstract bool Failed();

        private IEnumerator HandleCompletedInternal()
        {
            _Completed = true;
            yield return StartCoroutine("HandleCompleted");
            // Checked again after HandleCompleted, so the state at that moment decides the reward.
            if(Succeeded())
            {
                _Reward.Award(Instigator, _ForTeam);
            }
            if(OnCompleted != null)
            {
                OnCompleted(this);
            }
            yield return null;
        }

        protected abstract IEnumerator HandleCompleted();
        #endregion
    }
}
