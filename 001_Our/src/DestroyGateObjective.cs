/*
 * Turns a destructible gate and a timer on the same GameObject into one verdict. The objective
 * succeeds when the gate is destroyed and the timer reports success, or when time has failed while
 * relative gate health is already below _MaxHealthToSuccess. It fails only when time has failed
 * and neither success case holds. Awake publishes the first instance through Get and caches both
 * sibling components, which the RequireComponent attributes make sure exist.
 */
using Gamajun.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    // The Gate must be destroyed within the time limit.
    [RequireComponent(typeof(TimedObjective))]
    [RequireComponent(typeof(DestructableObjective))]
    public class DestroyGateObjective : Objective
    {
        private const string TAG = "DestroyGateObjective: ";

        private static DestroyGateObjective _Instance;

        public static DestroyGateObjective Get()
        {
            return _Instance;
        }
    
        // Required.
        private DestructableObjective _DestructableObjective;
    
        // Required.
        private TimedObjective _TimedObjective;

        // If allowed time's up and the gate has less health than this, this objective is succeeded.
        [Range(0.0f, 1.0f)]
        [SerializeField]
        [Tooltip("Maximal health of valut for the mission being considered success although time runs out.")]
        private float _MaxHealthToSuccess = 0.75f;

        #region Functions
        public float GetRelativeDamage()
        {
            // Damage is the complement of relative health: 30 health out of 120 gives 0.25, so
            // this returns 0.75.
            return Mathf.Clamp01(1f - _DestructableObjective.GetRelativeHealth());
        }

        public override bool Succeeded()
        {
            // && binds tighter than ||, so with the default 0.75 a timeout at 0.6 relative health
            // succeeds, while a timeout at 0.8 leaves only Failed true.
            return _DestructableObjective.Succeeded() && _TimedObjective.Succeeded()
                || _DestructableObjective.GetRelativeHealth() < _MaxHealthToSuccess && _TimedObjective.Failed();
        }
    
        public override bool Failed()
        {
            return _TimedObjective.Failed() && !Succeeded();
        }

        protected override IEnumerator HandleCompleted()
        {
            yield return null;
        }
        #endregion

        #region Init/Destroy
        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            _DestructableObjective = GetComponent<DestructableObjective>();
            _TimedObjective = GetComponent<TimedObjective>();
        }
        #endregion
    }
}
