/*
 * Red crab that, when the base search finds nothing, preys on the first smaller living creature in
 * its view.
 */
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class RedCrab : Crab
    {
        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            if (TargetToEat == null && View != null)
            {                
                for (var i = 0; i < View.thingsIn.Count; i++)
                {
                    var thing = View.thingsIn[i];
                    // Prey must be under 70% of this crab's scale (scale 2 allows below 1.4), must
                    // not be a RedCrab or Food, and is the first match in list order.
                    if (thing is LivingEntity && thing.Scale < Scale * 0.7f && !(thing is RedCrab) && !(thing is Food))
                    {
                        TargetToEat = thing;
                        return;
                    }
                }
            }
        }
    }
}
