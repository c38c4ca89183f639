/*
 * A timed keep-alive effect with optional particles that destroy themselves after the duration.
 * When received, it finishes every other keep-alive effect active on the receiver, so only the
 * newest remains. When it finishes, it stops the particles early and may call _OnFinished.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class EffectOverTimeKeepAlive : EffectOverTimeBase
    {
        const string TAG = "EffectOverTimeKeepAlive: ";

        public delegate void OnFinishedDelegate();
        public OnFinishedDelegate _OnFinished;

        private ParticleEffect _CoffeeParticles;

        public EffectOverTimeKeepAlive(float duration, ISpecialAbilityTarget target)
            : base(duration, target)
        {
            
        }

        public static EffectOverTimeKeepAlive Create(float duration, ISpecialAbilityTarget target, GameObject coffeeEffectParticlesPrefab)
        {
            EffectOverTimeKeepAlive effect = new EffectOverTimeKeepAlive(duration, target);

            if (coffeeEffectParticlesPrefab != null)
            {
                effect._CoffeeParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(coffeeEffectParticlesPrefab, target.transform.gameObject);  
                effect._CoffeeParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void OnReceived(ActionCentral receiver)
        {
            List<EffectOverTimeKeepAlive> effects = new List<EffectOverTimeKeepAlive>();

            // The receiver's active keep-alive effects may include this one, so this effect is
            // skipped when finishing the others.
            receiver.GetActiveActions(effects);

            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i] != this)
                {
                    effects[i].Finish(this);
                }
            }

            base.OnReceived(receiver);
        }

        public override void Finish(object finisher)
        {
            if (_CoffeeParticles != null && _CoffeeParticles.IsPlaying())
            {
                _CoffeeParticles.ForceStop();
            }

            base.Finish(finisher);

			// The callback fires only when the effect finishes itself or when finisher is null. An
			// effect replaced by a newer keep-alive effect is finished by that effect, so its
			// callback does not run.
			if (finisher == this || (EffectOverTimeKeepAlive)finisher == null)
            {
                if (_OnFinished != null)
                {
                    _OnFinished();
                }
            }
        }
    }
}
