/*
 * Adds no behavior of its own and acts as a plain Predator.
 */
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Pike : Predator
    {
        
    }
}
