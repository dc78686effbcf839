/*
 * Predator variant that fights back more selectively. Taking damage makes it escape, and it
 * counterattacks only much smaller, weaker attackers. Bumping into a smaller fish of another type,
 * or seeing eligible prey, still makes it hunt. Its collision response replaces Predator's instead
 * of extending it.
 */
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.Things.SpecialFishes;
using UnityEngine;
using Food = Assets.Code.Things.Food;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Nilin : Predator
    {
        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            // The base predator's counterattack is taken back, so only the stricter check below
            // switches to Killing.
            var target = TargetToEat;
            base.TakeDamage(damage, Attacker);
            state = State.Escaping;
            TargetToEat = target;
            // Fights back only above a third of max health, and only against an attacker at most
            // half its scale with less health. For example, Health 12 of 30, own scale 1, and an
            // attacker of scale 0.5 with 8 health gives Killing.
            if (Health > MaxHealth / 3f && state != State.Scared)
            {
                if(Attacker.Scale <= Scale / 2 && Attacker.Health < Health)
                {
                    state = State.Killing;
                    TargetToEat = Attacker;
                }
            }
        }
        
        protected override void OnCollisionEnter(Collision c)
        {
            if(IsContolledExternaly || state == State.Scared)
                return;
            if (Health > MaxHealth / 2)
            {
                if (c.collider.attachedRigidbody != null)
                {
                    var other = c.collider.attachedRigidbody.GetComponent<Fish>();
                    if (other != null && other.GetType() != GetType())
                    {
                        if (other.Scale < Scale * 1.3f)
                        {
                            state = State.Killing;
                            TargetToEat = other;
                        }
                    }
                }
            }
        }

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            if (View != null)
                for (var i = 0; i < View.thingsIn.Count; i++)
                {
                    var thing = View.thingsIn[i];
                    // Runs after the base search and overwrites its choice. The last qualifying
                    // fish in view wins, and this loop never picks its own type.
                    if(thing.Scale < Scale * EAT_SCALE * EatModifier && thing is Fish && thing.GetType() != GetType())
                        TargetToEat = thing;
                }
        }
    }
}
