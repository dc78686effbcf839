/*
 * Passive that charges PassiveValue over time. Once the charge exceeds 0.95, the next hit on a
 * living entity spends it to add poison: that hit's damage times the charge, dealt in five parts
 * over three seconds.
 */
using Assets.Code.Maps;
using System.Collections;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Bleed : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            e.OnDealDamage += (thing, f) =>
            {
                if (thing is LivingEntity && e.PassiveValue > .95f)
                {
                    var value = e.PassiveValue;
                    e.PassiveValue = 0;
                  
                    // Map.Instance hosts the coroutine, so it runs on the map object rather than
                    // on this component.
                    Map.Instance.StartCoroutine(Poison(thing as LivingEntity,3f, e, f * value));
                }
            };

            e.OnFixedUpdate += f =>
            {
                     // PassiveValue caps the charge at 1, so it is full after 5 seconds without a
                     // hit.
                     e.PassiveValue += f/5f;
            };
        }


        IEnumerator Poison(LivingEntity target,float duration, LivingEntity attacker, float damage, int ticks = 5)
        {
            for (int i = 0; i < ticks; i++)
            {
                // Each tick waits duration/ticks, 0.6 s by default, so 10 damage gives five ticks
                // of 2. A tick skipped because an entity is dead or missing is not repeated.
                yield return new WaitForSeconds(duration / ticks);
                if (target != null && attacker != null && !target.Dead)
                    attacker.DealDamage(target, damage/ticks);
            }
        }

    }
}
