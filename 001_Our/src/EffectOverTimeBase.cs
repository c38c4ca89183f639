/*
 * Base for timed effects delivered as actions. Each one stores its target, sets _AutoActivate, and
 * records an end time at construction. Update finishes the effect once that time has passed.
 */
using UnityEngine;

namespace Our
{
    public abstract class EffectOverTimeBase : AnimBehaviourBase.Action
    {
        protected static float _RepeatInterval = 1.0f;
        public static float RepeatInterval { get { return _RepeatInterval; } }

        protected ISpecialAbilityTarget _Target;
        public ISpecialAbilityTarget Target { get { return _Target; } }

        protected float _EndTime;

        protected EffectOverTimeBase(float duration, ISpecialAbilityTarget target)
            : base(null)
        {
            _AutoActivate = true;
            // For example, an effect created at Time.time 10 with duration 3 finishes on the first
            // Update after time 13.
            _EndTime = Time.time + duration;
            _Target = target;
        }

        public override void Update()
        {
            if (_EndTime < Time.time)
            {
                Finish(this);
            }
        }
    }
}
