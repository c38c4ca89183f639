/*
 * A timed static-shock effect. Create can attach particles that destroy themselves after the
 * duration, choosing the visual root for grid-placed targets. When received, it finishes every
 * other static-shock effect on the receiver so the newest replaces them. Finish stops the
 * particles early and always calls _OnFinished.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class EffectOverTimeStaticShock : EffectOverTimeBase
    {
        const string TAG = "EffectOverTimeStaticShock: ";

        public delegate void OnFinishedDelegate();
        public OnFinishedDelegate _OnFinished;

        private ParticleEffect _StaticShockParticles;

        public EffectOverTimeStaticShock(float duration, ISpecialAbilityTarget target)
            : base(duration, target)
        {
            
        }

        public static EffectOverTimeStaticShock Create(float duration, ISpecialAbilityTarget target, GameObject staticShockParticlesPrefab)
        {
            EffectOverTimeStaticShock effect = new EffectOverTimeStaticShock(duration, target);

            if (staticShockParticlesPrefab != null)
            {
                GameObject obj = null;

                // Grid-placed targets get the particles on their VisualRoot; any other target gets
                // them on its own transform's game object.
                GridPlaceableObject gpo = target as GridPlaceableObject;

                if (gpo != null)
                {
                    obj = gpo.VisualRoot.gameObject;
                }
                else
                {
                    obj = target.transform.gameObject;
                }

                effect._StaticShockParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(staticShockParticlesPrefab, obj);
                effect._StaticShockParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void OnReceived(ActionCentral receiver)
        {
            List<EffectOverTimeStaticShock> effects = new List<EffectOverTimeStaticShock>();

            receiver.GetActiveActions(effects);

            // The receiver's active list may hold this effect too, so only the other effects are
            // finished.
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
            if (_StaticShockParticles != null && _StaticShockParticles.IsPlaying())
            {
                _StaticShockParticles.ForceStop();
            }

			base.Finish(finisher);

			// Unlike the coffee-shock and keep-alive effects, this callback runs on every finish,
			// including when a newer static shock replaces this one.
			if (_OnFinished != null)
            {
                _OnFinished();
            }
        }
    }
}
