/*
 * A Fish that, after the base Confront, starts killing a Bumph that can be sucked in, unless it is
 * idle or already killing.
 */
using Assets.Code.GameLogic.Things.Foods;
using UnityEngine;

namespace Assets.Code.Things.SpecialFishes
{
    public class Blue : Fish
    {
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);

            if (state != State.Idle && state != State.Killing && other is Bumph && (other as Bumph).CanBeSuckedIn)
            {
                state = State.Killing;
                TargetToEat = other;
            }
        }
    }
}
