/*
 * A timed stun effect on a soldier. Create can attach particles to the soldier that destroy
 * themselves after the duration. Finish stops them early if they are still playing, then ends the
 * effect through the base class.
 */
using UnityEngine;

namespace Our
{
    public class EffectOverTimeStunned : EffectOverTimeBase
    {
        private ParticleEffect _StunnedParticles;

        protected EffectOverTimeStunned(float duration, Soldier target)
            : base(duration, target)
        {

        }

        public static EffectOverTimeStunned Create(float duration, Soldier target, GameObject particlesPrefab)
        {
            EffectOverTimeStunned effect = new EffectOverTimeStunned(duration, target);

            if (particlesPrefab != null)
            {
                effect._StunnedParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, target.gameObject);
                effect._StunnedParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void Finish(object finisher)
        {
            // The particles are stopped here because a finish before the timeout would otherwise
            // leave them running until their own timer ends.
            if (_StunnedParticles != null && _StunnedParticles.IsPlaying())
            {
                _StunnedParticles.ForceStop();
            }

            base.Finish(finisher);
        }
    }
}
