/*
 * Grouped predator that calls its own kind into a fight. Whenever it deals or takes damage, other
 * green teotacas in its group may switch to Killing the same creature.
 */
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class TeotacaGreen : Predator
    {
        public override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);
            CallForHelp(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            base.TakeDamage(damage, Attacker);
            CallForHelp(Attacker);
        }

        private void CallForHelp(ActiveThing thing)
        {
            if(Group != null && !(thing is Shark))
                foreach (var r in Group.LivingEntityes)
                {
                    // Each member has a 50% chance (0 to 99, below 50). Members already killing or
                    // scared, other species, and shark targets are skipped.
                    if (Random.Range(0, 100) < 50)
                    {
                        var teotaca = r as TeotacaGreen;
                        if(teotaca == null || teotaca.state == State.Killing || teotaca.state == State.Scared)
                            continue;
                        teotaca.state = State.Killing;
                        teotaca.TargetToEat = thing;
                    }
                }
        }
    }
}
