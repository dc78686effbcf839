/*
 * A Blue variant with its own group keeping. A follower steers toward the point at the group
 * centre plus the group direction when it is far from the centre or behind it. A leader that gets
 * scared sends its non-idle group members fleeing from the same threat.
 */
using Assets.Code.Things.SpecialFishes;
using System;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Mongo : Blue
    {
        protected override void StayWithGroup()
        {
            // The leader sets the group's course, so it never steers toward its own group point.
            if (this.Group.Leader == this)
                return;

            bool NeedToMove = false;

            float dist = Vector3.Distance(Position, this.Group.Center);
            if (dist > 1f)
            {
                NeedToMove = true;
                IsSwimming = true;
            }
            else if (Vector3.Distance(Position, this.Group.Center + this.Group.Direction) > Vector3.Distance(Position, this.Group.Center - this.Group.Direction))
            {
                NeedToMove = true;
            }

            // The integer Range gives 0 to 99, so only 91 to 99 pass, which is about 9% of calls.
            // Each pass turns by up to 120 degrees toward the front point.
            if (NeedToMove && UnityEngine.Random.Range(0, 100) > 90)
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(this.Group.Center + this.Group.Direction - Position), 120);
        }

        protected override bool ShouldGetScared(LivingEntity other)
        {

            if (this.Group != null && this.Group.Leader == this)
            {
                bool result = base.ShouldGetScared(other);

                if (result)
                {
                    foreach (var fish in this.Group.LivingEntityes)
                    {
                        // Idle members stay put. OnGotScared runs once for each member switched to
                        // Escaping.
                        if (fish.state != State.Idle)
                        {
                            fish.state = State.Escaping;
                            fish.TargetToEscape = other;
                            OnGotScared();
                        }
                    }
                }

                return result;
            }

            return base.ShouldGetScared(other);
        }

    }
}
