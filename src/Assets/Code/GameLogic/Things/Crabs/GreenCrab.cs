/*
 * Same hunt fallback as EvilCrab, except that it skips other GreenCrabs: it takes the first
 * visible living non-food thing smaller than 1.5 times its own scale.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Crabs
{
	public class GreenCrab : Crab
	{
		protected override void FindTargetToEat()
		{
			base.FindTargetToEat();
			if (TargetToEat == null && View != null)
				for (var i = 0; i < View.thingsIn.Count; i++)
				{
					ActiveThing item = View.thingsIn[i];
					if (item is LivingEntity && item.Scale < Scale * 1.5f && !(item is GreenCrab) && !(item is Food))
					{
						TargetToEat = item;
						return;
					}
				}
		}
	}
}
