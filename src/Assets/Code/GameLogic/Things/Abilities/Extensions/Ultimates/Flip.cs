/*
 * Ultimate that keeps the base Apply, Activate and Deactivate unchanged.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Ultimates
{
    public class Flip : Ultimate
    {
    }
}
