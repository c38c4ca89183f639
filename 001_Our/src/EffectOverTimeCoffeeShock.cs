/*
 * A timed coffee-shock effect. Create can attach particles to the target that destroy themselves
 * after the duration. OnReceived finishes every other coffee-shock effect already active on the
 * receiver, so each new one replaces the earlier ones. Finish stops the particles early if they
 * are still playing and may call _OnFinished.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class EffectOverTimeCoffeeShock : EffectOverTimeBase
    {
        const string TAG = "EffectOverTimeCoffeeShock: ";

        public delegate void OnFinishedDelegate();
        public OnFinishedDelegate _OnFinished;

        private ParticleEffect _CoffeeParticles;

        public EffectOverTimeCoffeeShock(float duration, ISpecialAbilityTarget target)
            : base(duration, target)
        {
            
        }

        public static EffectOverTimeCoffeeShock Create(float duration, ISpecialAbilityTarget target, GameObject coffeeEffectParticlesPrefab)
        {
            EffectOverTimeCoffeeShock effect = new EffectOverTimeCoffeeShock(duration, target);

            if (coffeeEffectParticlesPrefab != null)
            {
                effect._CoffeeParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(coffeeEffectParticlesPrefab, target.transform.gameObject);
                effect._CoffeeParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void OnReceived(ActionCentral receiver)
        {
            List<EffectOverTimeCoffeeShock> effects = new List<EffectOverTimeCoffeeShock>();

            // The list is filled with the receiver's active effects of this type, which may
            // include this one; that is why the check below skips this effect.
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

            // _OnFinished runs when the effect ends itself, such as on timeout, or when finisher
            // is null. When a newer coffee shock replaces it, the finisher is that newer effect
            // and the callback is skipped.
            if (finisher == this || (EffectOverTimeCoffeeShock)finisher == null)
            {
                if (_OnFinished != null)
                {
                    _OnFinished();
                }
            }
        }
    }
}
