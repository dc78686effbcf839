using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    /// <summary>
    /// Each hit on a living entity, and each hit taken, adds 0.2; it falls 0.1 per second, kept
    /// within 0..1 by PassiveValue.
    /// </summary>
    public class Rage : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var baseDamage = e.DamageStat;
            var baseAttackSpeed = e.AttackSpeed;

            e.OnDealDamage += (thing, f) =>
            {
                if (thing is LivingEntity)
                {
                    e.PassiveValue += .2f;
                }
                
            };

            e.OnTakeDamage += (f, t) =>
            {
                e.PassiveValue += .2f;
            };

            e.OnFixedUpdate += f =>
            {
                // At value 1, damage is 1.5x base and attack speed 2x base.
                e.DamageStat = baseDamage + baseDamage*e.PassiveValue*.5f;
                e.AttackSpeed = baseAttackSpeed + baseAttackSpeed*e.PassiveValue;
                e.PassiveValue -= f/10;
            };
        }
    }
}
