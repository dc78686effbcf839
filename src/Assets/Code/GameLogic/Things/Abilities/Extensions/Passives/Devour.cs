/*
 * Passive that builds PassiveValue by a tenth of each step, halves it on eating and clears it on
 * any hit it deals. EatModifier is the base times 1 plus half the value, so a full charge gives
 * 1.5 times.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    public class Devour : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);
            var baseEatSize = e.EatModifier;


            e.OnDealDamage += (thing, f) =>
            {
                e.PassiveValue = 0;
            };


            e.OnEat += thing =>
            {
                e.PassiveValue *= 0.5f;
            };
            e.OnFixedUpdate += f =>
            {
                e.PassiveValue += f/10;
                e.EatModifier = baseEatSize + baseEatSize*e.PassiveValue*.5f;
            };
        }
    }
}
