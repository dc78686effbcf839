/*
 * When the base search finds nothing, takes the first visible LivingEntity smaller than 1.5 times
 * its own scale that is neither an EvilCrab nor Food.
 */
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Crabs
{
	public class EvilCrab : Crab
	{
		protected override void FindTargetToEat()
		{
			base.FindTargetToEat();
			if (TargetToEat == null && View != null)
				for (var i = 0; i < View.thingsIn.Count; i++)
				{
					ActiveThing item = View.thingsIn[i];
					if (item is LivingEntity && item.Scale < Scale * 1.5f && !(item is EvilCrab) && !(item is Food))
					{
						TargetToEat = item;
						return;
					}
				}
		}
	}
}
