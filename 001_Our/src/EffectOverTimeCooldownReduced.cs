/*
 * A timed effect that carries a cooldown multiplier for a soldier. It only stores the multiplier
 * and exposes it through CooldownMultiplier; it applies nothing itself. Create can attach
 * particles that destroy themselves after the duration, and Finish stops them early if they are
 * still playing.
 */
using UnityEngine;

namespace Our
{
    public class EffectOverTimeCooldownReduced : EffectOverTimeBase
    {
        protected float _CooldownMultiplier;
        public float CooldownMultiplier { get { return _CooldownMultiplier; } }

        private ParticleEffect _PinDownParticles;

        protected EffectOverTimeCooldownReduced(float duration, Soldier target)
            : base(duration, target)
        {

        }

        public static EffectOverTimeCooldownReduced Create(float duration, Soldier target, float cooldownMultiplier, GameObject particlesPrefab)
        {
            EffectOverTimeCooldownReduced effect = new EffectOverTimeCooldownReduced(duration, target);
            effect._CooldownMultiplier = cooldownMultiplier;
            
            if (particlesPrefab != null)
            {
                // The particles are parented to the soldier's own game object.
                effect._PinDownParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, target.gameObject);
                effect._PinDownParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void Finish(object finisher)
        {
            if (_PinDownParticles != null && _PinDownParticles.IsPlaying())
            {
                _PinDownParticles.ForceStop();
            }

            base.Finish(finisher);
        }
    }
}
