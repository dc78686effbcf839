/*
 * Passive that sets PassiveValue every fixed step to the group's member count over 40, so 20
 * members give 0.5; with no group it is 0.
 */
using Assets.Code.Things.Extensions;
using UnityEngine;
using UnityEngine.Rendering;
using Assets.Code.GameLogic.Things.Group;

public class CrabLeader : Assets.Code.GameLogic.Things.Abilities.Passive
{

    public override void Apply(Assets.Code.LivingEntity e)
    {
        base.Apply(e);

        e.OnFixedUpdate += f =>
        {
            if (e.Group == null)
            {
                e.PassiveValue = 0f;
            }
            else
            {
                e.PassiveValue = e.Group.LivingEntityes.Count/40f;
            }
        };
    }
}
