/*
 * Passive that raises DamageStat before each hit by 2.5 times PassiveValue times the base damage.
 * PassiveValue is Magnitude over MovemSpeed times 0.2, so equal values give 0.2 and 1.5 times
 * damage.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Ambush : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var baseDamage = e.DamageStat;

            e.BeforeDealDamage += (thing, f) =>
            {
                e.PassiveValue = e.Magnitude / e.MovemSpeed*.2f;
                e.DamageStat = baseDamage + baseDamage*e.PassiveValue*2.5f;
            };

            e.OnFixedUpdate += f =>
            {
                // Between hits the value eases toward the same ratio, here clamped to 0..1.
                e.PassiveValue = Mathf.Lerp(e.PassiveValue, Mathf.Clamp01(e.Magnitude / e.MovemSpeed * .2f), f*3);
            };
        }
    }
}
