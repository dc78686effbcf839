/*
 * Passive whose PassiveValue grows 0.4 per hit and falls by a fifth of each step. The value adds
 * straight onto the base DamageStat, and near full charge the entity lunges at targets and
 * sometimes bites on its own.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Bloodthirst : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);
            var baseDamage = e.DamageStat;

            e.OnDealDamage += (thing, f) =>
            {
                e.PassiveValue += .4f;
                // Three quick hits reach 0.9 (0.4, 0.8, 1.2 if nothing decays), which triggers a
                // push of 5 times Scale toward the target plus a random spin.
                if (e.PassiveValue >= .9f)
                {
                    var t = thing.Position - e.Position;
                    e.rigidbody.AddForce(t.normalized*5*e.Scale,ForceMode.VelocityChange);
                    e.rigidbody.AddRelativeTorque(0, Random.Range(-500, 500), 0, ForceMode.VelocityChange);
                }
            };
        
            e.OnFixedUpdate += f =>
            {
                e.PassiveValue -= f/5;
                // Random.Range(0, 100) on ints yields 0 to 99, so the extra bite happens on about
                // 4 steps in 100.
                if (e.PassiveValue > .5f && e.RigidControll && Random.Range(0, 100) > 95)
                {
                    var damage = LivingEntity.CalculateDamage(e.Scale)*.3f;
                    e.DealDamage(e.BittenInto, damage);
                }
                e.DamageStat = baseDamage + e.PassiveValue;
            };
        }
    }
}
