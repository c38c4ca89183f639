/*
 * A damageable objective whose maximum health is chosen once in Start; damage is then subtracted
 * until health reaches zero or below, which counts as success, and it never fails. In a
 * multiplayer combat scene the maximum comes from the player's own gate properties when only
 * evaluating defenses, or else from the gate level data for the matchmaking opponent's workshop
 * level. In any other scene it comes from the current mission data. On completion the base
 * Objective coroutine runs HandleCompleted, which spawns the destruction particle effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof(DamageHandlerComponent))]
    public class DestructableObjective : Objective, IDamageReceiver
    {
        private const string TAG = "DestructableObjective: ";
        
        public float Health { get; private set; }
        public float MaxHealth { get; private set; }
        public GameObject _DestructionParticlePrefab;

        private WobbleScaleAnimation _WobbleScaleAnimation;

        #region Functions
        public void TakeRawDamage(float damage)
        {
            // Health is not clamped and may go negative; GetRelativeHealth clamps the ratio for
            // readers.
            Health -= damage;

            // Wobble
            if(_WobbleScaleAnimation != null)
            {
                _WobbleScaleAnimation.AddImpulse();
            }
        }
        #endregion

        public bool IsAlive()
        {
            return Health > 0;
        }
    
        #region Init/Destroy
        void Awake()
        {
            // Optional component; it stays null when absent, which TakeRawDamage checks before
            // use.
            _WobbleScaleAnimation = GetComponent<WobbleScaleAnimation>();
        }

        protected void Start()
        {
            // The as cast gives null for any controller that is not a
            // MultiplayerCombatSceneController, which selects the mission-data branch.
            var combatController = CombatSceneController.Get() as MultiplayerCombatSceneController;
            if(combatController != null )
            {
                if(combatController.IsEvaluationOnly)
                {
                    MaxHealth = GameData.Get().GateDataHandler.CurrentPlayerGateProperties._Health;
                }
                else
                {
                    if(GameController.Get().CurrentMatchmakingPlayer == null)
                    {
                        Debug.LogError(TAG + "Matchmaking player is null while not evaluating defenses!");
                    }

                    int workshopLevel = GameController.Get().CurrentMatchmakingPlayer.WorkshopBuildingLevel;
                    GateDataHandler.GateLevelData levelData = GameData.Get().GateDataHandler.GetDataForLevel(workshopLevel);
                    MaxHealth = levelData._Health;
                }
            }
            else
            {
                MaxHealth = MissionController.Get().CurrentMissionData.ObjectiveHealth;
            }

            Health = MaxHealth;
        }
        #endregion

        public ActionCentral GetActionCentral()
        {
            return GetComponent<ActionCentral>();
        }

        public float TakeDamage(float damage)
        {
            TakeRawDamage(damage);
            // Reports the full requested amount as dealt.
            return damage;
        }

        public void ShowDamage(float damage)
        {
        }

        public float GetRelativeHealth()
        {
            // Example: 30 of 120 gives 0.25, and a health of -10 clamps to 0.
            return Mathf.Clamp01(Health / MaxHealth);
        }

        public override bool Succeeded()
        {
            return Health <= 0;
        }

        public override bool Failed()
        {
            return false;
        }

        protected override IEnumerator HandleCompleted()
        {
            EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_DestructionParticlePrefab, gameObject);

            yield return null;
        }

        public float GetDamageOverDistance(MonoBehaviour target)
        {
            return 0.0f;
        }

        public float GetDamageOverDistance(int distance)
        {
            return 0.0f;
        }
    }
}
