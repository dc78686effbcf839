/*
 * A Fish that, while it has no target, sometimes picks a visible LivingEntity of at least
 * minFishSize scale to hunt. Only 5% of calls scan, and each step of the scan may stop it early.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.SpecialFishes
{
    public class BigBoss : Fish
    {
        public float minFishSize = 1;
        protected override void FindTargetToEat()
        {
            if (TargetToEat == null && Random.Range(0f, 100f) > 95 && Branch != null)
            {
                foreach (ActiveThing thing in Branch.ObjectsVisible)
                {
                    // The scan stops with a 10% chance at each entry, so earlier entries in
                    // ObjectsVisible are more likely to be chosen.
                    if (Random.Range(0f, 100f) > 90)
                        break;

                    if (thing != null && thing != this && thing is LivingEntity)
                    {
                        LivingEntity le = thing as LivingEntity;
                        // Entities smaller than minFishSize are skipped.
                        if (le.Scale < minFishSize)
                            continue;
                        TargetToEat = thing;
                        break;
                    }
                }
            }
        }
    }
}
