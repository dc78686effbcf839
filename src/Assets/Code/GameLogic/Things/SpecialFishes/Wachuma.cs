/*
 * Adds no behavior of its own and acts as a plain Blue fish.
 */
using Assets.Code.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Wachuma : Blue
    {
        
    }
}
