using UnityEngine;

namespace Our
{
    public class EffectOverTimeCooldownReduced : EffectOverTimeBase
    {
        /// <summary>
        /// This class only stores the multiplier.
        /// </summary>
        protected float _CooldownMultiplier;
        public float CooldownMultiplier { get { return _CooldownMultiplier; } }

        private ParticleEffect _PinDownParticles;

        protected EffectOverTimeCooldownReduced(float duration, Soldier target)
            : base(duration, target)
        {

        }

        public static EffectOverTimeCooldownReduced Create(float duration, Soldier target, float cooldownMultiplier, GameObject particlesPrefab)
        {
            EffectOverTimeCooldownReduced godf = new EffectOverTimeCooldownReduced(duration, target);
            godf._CooldownMultiplier = cooldownMultiplier;
            
            if (particlesPrefab != null)
            {
                // The particles are destroyed after the duration even if Finish never stops them.
                godf._PinDownParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, target.gameObject);
                godf._PinDownParticles.SetDestroyAfterTimeMode(duration);
            }

            return godf;
        }

        /// <summary>
        /// Stops the particles early if they are still playing.
        /// </summary>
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
