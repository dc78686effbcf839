/*
 * A Predator that calls its group into a fight. After it damages something other than food, or
 * after it takes damage, it sends other Bibos in its group after that same thing, unless that
 * thing is a Shark. Group members that are not Bibos are ignored.
 */
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Bibos : Predator
    {
        public override void DealDamage(ActiveThing thing, float damage)
        {
            base.DealDamage(thing, damage);

            if (!(thing is Food))
                HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker)
        {
            base.TakeDamage(damage, Attacker);

            HelpFriendsPls(Attacker);
        }

        private void HelpFriendsPls(ActiveThing Attacker)
        {
            if (this.Group != null && !(Attacker is Shark))
            {
                foreach (var fish in this.Group.LivingEntityes)
                {
                    var fishBibos = fish as Bibos;
                    if (fishBibos == null)
                        continue;

                    // The && binds before the ||. So a member already killing a non-food target is
                    // skipped, and so is any externally controlled one, such as the player's fish.
                    // A member that is only chasing food gets redirected to the attacker.
                    if (fishBibos.state == LivingEntity.State.Killing && !(fishBibos.TargetToEat is Food) || fishBibos.IsContolledExternaly)
                        continue;

                    fishBibos.state = LivingEntity.State.Killing;
                    fishBibos.TargetToEat = Attacker;
                }
            }
        }
    }
}
