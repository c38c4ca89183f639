/*
 * A timed suppression effect on a soldier. Create can attach particles to the soldier's game
 * object that destroy themselves after the duration. Finish stops those particles early if they
 * are still playing, then ends the effect through the base class.
 */
using UnityEngine;

namespace Our
{
    public class EffectOverTimeSuppressed : EffectOverTimeBase
    {
        private ParticleEffect _SuppressedParticles;

        protected EffectOverTimeSuppressed(float duration, Soldier target)
            : base(duration, target)
        {

        }

        public static EffectOverTimeSuppressed Create(float duration, Soldier target, GameObject particlesPrefab)
        {
            EffectOverTimeSuppressed effect = new EffectOverTimeSuppressed(duration, target);

            if (particlesPrefab != null)
            {
                effect._SuppressedParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, target.gameObject);
                effect._SuppressedParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void Finish(object finisher)
        {
            // The particles are stopped here because an early finish would otherwise leave them
            // playing until their destroy timer ends.
            if (_SuppressedParticles != null && _SuppressedParticles.IsPlaying())
            {
                _SuppressedParticles.ForceStop();
            }

            base.Finish(finisher);
        }
    }
}
