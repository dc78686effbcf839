/*
 * Grouped predator that pulls fellow raptors into its fights and drifts along with its group.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.Things.SpecialFishes
{
    public class Raptor : Predator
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
        
        protected override void StayWithGroup()
        {
            // Turns toward the group's front when nearer its rear. Otherwise it still does so on
            // about half of calls (51 to 99 out of 0 to 99), by 5*Speed degrees per call.
            if (Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction) || Random.Range(0, 100) > 50)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), Gameplay.Speed * 5);
                IsSwimming = true;
            }
        }

        private void CallForHelp(ActiveThing thing)
        {
            if(Group != null && !(thing is Shark))
                foreach (var r in Group.LivingEntityes)
                {
                    // Members already killing are retargeted too. Only scared members, other
                    // species and shark targets are skipped, and each member has a 50% chance.
                    if (Random.Range(0, 100) < 50)
                    {
                        Raptor raptor = r as Raptor;
                        if(raptor == null || raptor.state == State.Scared)
                            continue;
                        raptor.state = State.Killing;
                        raptor.TargetToEat = thing;
                    }
                }
        }
    }
}
