/*
 * A timed taunt effect that remembers which soldier caused it. Create can attach particles, on the
 * visual root for grid-placed targets, that destroy themselves after the duration. When received,
 * it finishes every other taunt active on the receiver so the newest replaces them. Update ends it
 * early once the taunter is missing or dead. Finish stops the particles early.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class EffectOverTimeTaunted : EffectOverTimeBase
    {
        private ParticleEffect _TauntedParticles;

        private Soldier _TauntedBy;
        /// <summary>
        /// The soldier who applied the taunt; Update watches it to end the effect early.
        /// </summary>
        public Soldier TauntedBy { get { return _TauntedBy; } }

        protected EffectOverTimeTaunted(float duration, ISpecialAbilityTarget target)
            : base(duration, target)
        {

        }

        public static EffectOverTimeTaunted Create(float duration, ISpecialAbilityTarget target, Soldier tauntedBy, GameObject particlesPrefab)
        {
            EffectOverTimeTaunted effect = new EffectOverTimeTaunted(duration, target);

            effect._TauntedBy = tauntedBy;

            if (particlesPrefab != null)
            {
                GridPlaceableObject gpo = target as GridPlaceableObject;
                if (gpo != null)
                {
                    effect._TauntedParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, gpo.VisualRoot.gameObject);
                }
                else
                {
                    effect._TauntedParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(particlesPrefab, target.transform.gameObject);
                }
                effect._TauntedParticles.SetDestroyAfterTimeMode(duration);
            }

            return effect;
        }

        public override void OnReceived(ActionCentral receiver)
        {
            List<EffectOverTimeTaunted> effects = new List<EffectOverTimeTaunted>();

            receiver.GetActiveActions(effects);

            // The receiver's active taunts may include this one, so only the other taunts are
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

        public override void Update()
        {
            // A missing or dead taunter ends the taunt immediately, and the timeout check in the
            // base Update is then skipped for this call.
            if (_TauntedBy == null || _TauntedBy.IsDead())
                Finish(this);
            else
                base.Update();
        }

        public override void Finish(object finisher)
        {
            if (_TauntedParticles != null && _TauntedParticles.IsPlaying())
            {
                _TauntedParticles.ForceStop();
            }

            base.Finish(finisher);
        }
    }
}
