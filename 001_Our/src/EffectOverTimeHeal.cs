/*
 * Heals a soldier over time. Create splits the total heal over the whole seconds of the duration,
 * and each Update while the effect is active adds one share.
 */
using UnityEngine;

namespace Our
{
    public class EffectOverTimeHeal : EffectOverTimeBase
    {
        protected float _HealPerTick;

        protected EffectOverTimeHeal(float duration, Soldier target)
            : base(duration, target)
        {
            
        }

        protected Soldier Soldier { get { return Target as Soldier; } }

        public static EffectOverTimeHeal Create(float duration, Soldier target, float healedTotal)
        {
            EffectOverTimeHeal effect = new EffectOverTimeHeal(duration, target);
            // The duration is truncated first: healing 11 over 5.5 gives 11 / 5 = 2.2 per tick.
            effect._HealPerTick = healedTotal / (int)duration;

            return effect;
        }

        public override void Update()
        {
            // base.Update may finish the effect first, and the Active check then skips the heal.
            base.Update();
            if (Active)
            {
                Soldier.AddHealth(_HealPerTick);
            }
        }
    }
}
